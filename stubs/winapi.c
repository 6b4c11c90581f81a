/*
 * Stand-in for Windows on machines that lack it: the setupapi.dll, hid.dll and kernel32.dll entry
 * points that UsbHubTest calls, with HID devices read from a text file instead of real hardware.
 * It is not Windows and not a HID driver. Stubs.targets builds it as libwinapi.so, and
 * UsbHubTest.dll.config maps the three DLL names to it under Mono, so they share one set of handles.
 *
 * The present devices are listed in the file named by the environment variable HID_DEVICES, read
 * anew at each SetupDiGetClassDevs and CreateFile: one device a line, its interface path, VID,
 * PID, version number, usage page, usage, and input, output and feature report lengths (numbers
 * as strtoul reads them with base 0); lines starting with # are skipped. No variable or no file:
 * no device is present. Structs follow USBCtl's as Mono marshals them; strings are narrow.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; }
    SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uintptr_t Reserved; }
    SP_DEVINFO_DATA;
typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct {
    uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength,
             FeatureReportByteLength, Reserved[17], Counts[10];
} HIDP_CAPS;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define HIDP_STATUS_SUCCESS 0x00110000
#define HIDP_STATUS_INVALID_PREPARSED_DATA ((int32_t)0xC0110001)
/* cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA: its fixed header, as USBUtil writes it */
#define DETAIL_HEADER_SIZE (sizeof(void *) == 8 ? 8 : 5)

static const GUID hid_interface_guid =
    { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

enum { VID, PID, VERSION, USAGE_PAGE, USAGE, INPUT_LENGTH, OUTPUT_LENGTH, FEATURE_LENGTH, FIELDS };
typedef struct { char path[512]; unsigned long value[FIELDS]; } device;

/* what SetupDiGetClassDevs returns */
typedef struct { device *devices; int count; } device_set;

/* what CreateFile and HidD_GetPreparsedData return, each kept in its list until it is released */
typedef struct open_device { device dev; struct open_device *next; } open_device;
static open_device *open_devices, *preparsed_data;

static int read_devices(device **devices)
{
    const char *name = getenv("HID_DEVICES");
    FILE *file = name ? fopen(name, "r") : NULL;
    char line[1024];
    int count = 0;

    *devices = NULL;
    if (!file)
        return 0;
    while (fgets(line, sizeof line, file)) {
        device d;
        char *p, *end;
        int used, i;

        if (line[0] == '#' || sscanf(line, "%511s%n", d.path, &used) != 1)
            continue;
        for (i = 0, p = line + used; i < FIELDS; i++, p = end) {
            d.value[i] = strtoul(p, &end, 0);
            if (end == p)
                break;
        }
        if (i < FIELDS)
            continue;
        *devices = realloc(*devices, (count + 1) * sizeof(device));
        (*devices)[count++] = d;
    }
    fclose(file);
    return count;
}

static open_device *find_open(open_device *list, void *handle)
{
    open_device *o;
    for (o = list; o && o != handle; o = o->next)
        ;
    return o;
}

static open_device *add(open_device **list, const device *dev)
{
    open_device *o = malloc(sizeof(open_device));
    o->dev = *dev;
    o->next = *list;
    *list = o;
    return o;
}

static int release(open_device **list, void *handle)
{
    open_device **link;
    for (link = list; *link; link = &(*link)->next) {
        if (*link == handle) {
            *link = (*link)->next;
            free(handle);
            return 1;
        }
    }
    return 0;
}

/* setupapi.dll */

void *SetupDiGetClassDevs(const GUID *classGuid, void *enumerator, void *hwndParent, uint32_t flags)
{
    device_set *set = calloc(1, sizeof(device_set));
    if (memcmp(classGuid, &hid_interface_guid, sizeof(GUID)) == 0)
        set->count = read_devices(&set->devices);
    return set;
}

int SetupDiEnumDeviceInterfaces(device_set *set, void *deviceInfoData, const GUID *interfaceClassGuid,
                                int32_t memberIndex, SP_DEVICE_INTERFACE_DATA *data)
{
    if (memberIndex < 0 || memberIndex >= set->count)
        return 0;
    data->InterfaceClassGuid = hid_interface_guid;
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = (uintptr_t)memberIndex;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(device_set *set, const SP_DEVICE_INTERFACE_DATA *data,
                                    char *detail, int32_t detailSize, int32_t *requiredSize,
                                    void *deviceInfoData)
{
    const char *path;
    int32_t need;

    if (data->Reserved >= (uintptr_t)set->count)
        return 0;
    path = set->devices[data->Reserved].path;
    need = (int32_t)(4 + strlen(path) + 1);
    if (requiredSize)
        *requiredSize = need;
    if (!detail || detailSize < need || *(uint32_t *)detail != DETAIL_HEADER_SIZE)
        return 0;
    strcpy(detail + 4, path);
    return 1;
}

int SetupDiEnumDeviceInfo(device_set *set, int32_t memberIndex, SP_DEVINFO_DATA *data)
{
    if (memberIndex < 0 || memberIndex >= set->count)
        return 0;
    data->DevInst = (uint32_t)memberIndex + 1;
    return 1;
}

int SetupDiDestroyDeviceInfoList(device_set *set)
{
    free(set->devices);
    free(set);
    return 1;
}

/* kernel32.dll */

void *CreateFile(const char *fileName, int32_t desiredAccess, int32_t shareMode,
                 int32_t securityAttributes, int32_t creationDisposition,
                 int32_t flagsAndAttributes, int32_t templateFile)
{
    device *devices;
    int count = read_devices(&devices), i;
    open_device *o = NULL;

    for (i = 0; i < count && !o; i++) {
        if (strcasecmp(devices[i].path, fileName) == 0)
            o = add(&open_devices, &devices[i]);
    }
    free(devices);
    return o ? (void *)o : INVALID_HANDLE_VALUE;
}

int CloseHandle(void *handle)
{
    return release(&open_devices, handle);
}

/* hid.dll */

int HidD_GetAttributes(void *handle, HIDD_ATTRIBUTES *attributes)
{
    open_device *o = find_open(open_devices, handle);
    if (!o)
        return 0;
    attributes->Size = sizeof(HIDD_ATTRIBUTES);
    attributes->VendorID = (uint16_t)o->dev.value[VID];
    attributes->ProductID = (uint16_t)o->dev.value[PID];
    attributes->VersionNumber = (uint16_t)o->dev.value[VERSION];
    return 1;
}

int HidD_GetPreparsedData(void *handle, void **preparsedData)
{
    open_device *o = find_open(open_devices, handle);
    if (!o)
        return 0;
    *preparsedData = add(&preparsed_data, &o->dev);
    return 1;
}

int HidD_FreePreparsedData(void *preparsedData)
{
    return release(&preparsed_data, preparsedData);
}

int32_t HidP_GetCaps(void *preparsedData, HIDP_CAPS *caps)
{
    open_device *o = find_open(preparsed_data, preparsedData);
    if (!o)
        return HIDP_STATUS_INVALID_PREPARSED_DATA;
    memset(caps, 0, sizeof(HIDP_CAPS));
    caps->Usage = (uint16_t)o->dev.value[USAGE];
    caps->UsagePage = (uint16_t)o->dev.value[USAGE_PAGE];
    caps->InputReportByteLength = (uint16_t)o->dev.value[INPUT_LENGTH];
    caps->OutputReportByteLength = (uint16_t)o->dev.value[OUTPUT_LENGTH];
    caps->FeatureReportByteLength = (uint16_t)o->dev.value[FEATURE_LENGTH];
    return HIDP_STATUS_SUCCESS;
}
