/*
 * Stand-in for the chip maker's brom_dll.dll flash library, which cannot be had here, exporting
 * what MTKHelper calls. A DA handle and a DL handle load the download agent, the scatter file and
 * ROM 0 from the files they are given (a file that cannot be read is FTHND_FILE_LOAD_FAIL).
 * FlashDownload then calls the FLASHTOOL_ARG and FLASHTOOL_DOWNLOAD_ARG callbacks in order: BROM
 * stage, DA download (progress from the DA file's size), high-speed baud rate, before-process
 * report, format, then flash download (progress from the ROM file's size, one packet at a time).
 * No device is attached, so nothing is sent; a stop flag of 9876 ends it early with FT_ERROR, a
 * handle without its file gives FT_DA_HANDLE_ERROR or FT_DL_HANDLE_ERROR, and it returns FT_OK.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { FT_OK = 0, FT_ERROR = 1, FT_INVALID_ARGUMENTS = 2, FT_DA_HANDLE_ERROR = 4, FT_DL_HANDLE_ERROR = 5, FT_CALLBACK_ERROR = 32 };
enum { FTHND_OK = 0, FTHND_INVALID_ARGUMENTS = 768, FTHND_ILLEGAL_INDEX = 1024, FTHND_FILE_IS_NOT_LOADED = 1792, FTHND_FILE_LOAD_FAIL = 2048 };
#define STOP_FLAG 9876

typedef int (*cb_arg)(void *arg);
typedef int (*cb_progress)(unsigned char percent, unsigned sent, unsigned total, void *arg);
typedef struct {
    unsigned char expected_da_major_ver, expected_da_minor_ver, da_major_ver, da_minor_ver;
    int flash_device_id;
    unsigned flash_size, fat_begin_addr, fat_length, ext_sram_size;
} DA_REPORT_T;
typedef int (*cb_before_process)(DA_REPORT_T *report, void *arg);
typedef int (*cb_set_baudrate)(unsigned char id, unsigned *baudrate, void *arg);
typedef int (*cb_in_brom_stage)(unsigned brom_handle, void *com, void *arg);
typedef int (*cb_format)(unsigned char percent, void *arg);

typedef struct { char filepath[256]; unsigned start_addr; void *buf; unsigned buf_len; } DA_INFO;
typedef struct {
    char name[64]; unsigned region_addr; int addr_type; unsigned begin_addr, end_addr;
    char filepath[256]; unsigned filesize; unsigned short index; int rom_type; int enable;
} ROM_INFO;
typedef struct { void *com; int baudrate; unsigned ms_read_timeout, ms_write_timeout; } COM_PORT_SETTING;
typedef struct {
    int bbchip, ext_clock;
    void *p_bank0_mem_cfg, *p_bank1_mem_cfg, *da_handle;
    cb_arg cb_download_da_init; void *cb_download_da_init_arg;
    cb_progress cb_download_da; void *cb_download_da_arg;
    cb_before_process cb_before_process; void *cb_before_process_arg;
    cb_set_baudrate cb_set_high_speed_baudrate; void *cb_set_high_speed_baudrate_arg;
    unsigned ms_boot_timeout, max_start_cmd_retry_count;
    DA_INFO da_info;
    char *p_bbchip_name;
    cb_in_brom_stage cb_in_brom_stage; void *cb_in_brom_stage_arg;
    unsigned char m_baudrate_full_sync_count;
    int m_speedup_brom_baudrate;
} FLASHTOOL_ARG;
typedef struct {
    void *dl_handle;
    cb_arg cb_download_flash_init; void *cb_download_flash_init_arg;
    int download_accuracy;
    cb_progress cb_download_flash; void *cb_download_flash_arg;
    cb_arg cb_format_report_init; void *cb_format_report_init_arg;
    cb_format cb_format_report; void *cb_format_report_arg;
    ROM_INFO rom_info;
    int enable_tgt_res_layout_check, enable_bbchip_eco_check, enable_fat_format;
    struct { int option; unsigned fat_begin_addr, fat_length; } fmt_fat;
    int enable_wdt_timeout;
    unsigned short ms_wdt_timeout_interval;
} FLASHTOOL_DOWNLOAD_ARG;

typedef struct { char path[256]; unsigned start_addr; long size; } DA;
typedef struct { char scatter[256], rom[256]; long scatter_size, rom_size; int rom_enabled; unsigned short packet; } DL;

/* The size of a readable file, or -1. */
static long file_size(const char *path)
{
    FILE *file = path ? fopen(path, "rb") : NULL;
    if (!file)
        return -1;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fclose(file);
    return size;
}

static int load(char *slot, long *size, const char *path)
{
    *size = file_size(path);
    if (*size < 0) {
        slot[0] = 0;
        return FTHND_FILE_LOAD_FAIL;
    }
    snprintf(slot, 256, "%s", path);
    return FTHND_OK;
}

int DA_Create(void **handle) { *handle = calloc(1, sizeof(DA)); ((DA *)*handle)->size = -1; return FTHND_OK; }
int DA_Destroy(void **handle) { free(*handle); *handle = NULL; return FTHND_OK; }
int DA_SetStartAddr(DA *da, unsigned addr) { da->start_addr = addr; return FTHND_OK; }
int DA_LoadByFilepath(DA *da, const char *path) { return load(da->path, &da->size, path); }
int DA_Unload(DA *da) { if (da) { da->path[0] = 0; da->size = -1; } return FTHND_OK; }

int DA_IsReady(DA *da, DA_INFO *info, int checkIfUpdated)
{
    if (!da || da->size < 0)
        return FTHND_FILE_IS_NOT_LOADED;
    snprintf(info->filepath, sizeof info->filepath, "%s", da->path);
    info->start_addr = da->start_addr;
    info->buf = NULL;
    info->buf_len = (unsigned)da->size;
    return FTHND_OK;
}

int DL_Create(void **handle) { *handle = calloc(1, sizeof(DL)); ((DL *)*handle)->rom_size = ((DL *)*handle)->scatter_size = -1; return FTHND_OK; }
int DL_Destroy(void **handle) { free(*handle); *handle = NULL; return FTHND_OK; }
int DL_LoadScatter(DL *dl, const char *path) { return load(dl->scatter, &dl->scatter_size, path); }
int DL_SetPacketLength(DL *dl, unsigned short length) { dl->packet = length; return length ? FTHND_OK : FTHND_INVALID_ARGUMENTS; }
int DL_Rom_LoadByFilepath(DL *dl, unsigned short index, const char *path) { return index ? FTHND_ILLEGAL_INDEX : load(dl->rom, &dl->rom_size, path); }
int DL_Rom_SetEnableAttr(DL *dl, unsigned short index, int enable) { if (index) return FTHND_ILLEGAL_INDEX; dl->rom_enabled = enable; return FTHND_OK; }
int DL_Rom_Unload(DL *dl, unsigned short index) { if (!dl || index) return FTHND_ILLEGAL_INDEX; dl->rom[0] = 0; dl->rom_size = -1; return FTHND_OK; }

int DL_IsReady(DL *dl, ROM_INFO *info, int checkIfUpdated)
{
    if (!dl || dl->rom_size < 0 || dl->scatter_size < 0)
        return FTHND_FILE_IS_NOT_LOADED;
    memset(info, 0, sizeof *info);
    snprintf(info->name, sizeof info->name, "ROM");
    snprintf(info->filepath, sizeof info->filepath, "%s", dl->rom);
    info->filesize = (unsigned)dl->rom_size;
    info->end_addr = (unsigned)dl->rom_size;
    info->rom_type = 1;
    info->enable = dl->rom_enabled;
    return FTHND_OK;
}

/* Reports a transfer of total bytes in steps of packet bytes; FT_ERROR once the stop flag is set. */
static int transfer(unsigned total, unsigned packet, cb_progress progress, void *arg, volatile int *stop)
{
    unsigned sent = 0;
    do {
        if (*stop == STOP_FLAG)
            return FT_ERROR;
        sent = total - sent < packet ? total : sent + packet;
        usleep(2000);
        if (progress && progress(total ? (unsigned char)(100ULL * sent / total) : 100, sent, total, arg))
            return FT_CALLBACK_ERROR;
    } while (sent < total);
    return FT_OK;
}

int FlashDownload(COM_PORT_SETTING *com, FLASHTOOL_ARG *arg, FLASHTOOL_DOWNLOAD_ARG *dl_arg, volatile int *stop, DA_REPORT_T *report)
{
    DA *da = arg->da_handle;
    DL *dl = dl_arg->dl_handle;
    if (!da || da->size < 0)
        return FT_DA_HANDLE_ERROR;
    if (!dl || dl->rom_size < 0 || dl->scatter_size < 0 || !dl->rom_enabled)
        return FT_DL_HANDLE_ERROR;
    unsigned baudrate = 921600;
    int ret = FT_OK;
    if (arg->cb_in_brom_stage && arg->cb_in_brom_stage(1, com->com, arg->cb_in_brom_stage_arg))
        return FT_CALLBACK_ERROR;
    if (arg->cb_download_da_init && arg->cb_download_da_init(arg->cb_download_da_init_arg))
        return FT_CALLBACK_ERROR;
    if ((ret = transfer((unsigned)da->size, 4096, arg->cb_download_da, arg->cb_download_da_arg, stop)))
        return ret;
    if (arg->cb_set_high_speed_baudrate && arg->cb_set_high_speed_baudrate(0, &baudrate, arg->cb_set_high_speed_baudrate_arg))
        return FT_CALLBACK_ERROR;
    memset(report, 0, sizeof *report);
    if (arg->cb_before_process && arg->cb_before_process(report, arg->cb_before_process_arg))
        return FT_CALLBACK_ERROR;
    if (dl_arg->cb_format_report_init && dl_arg->cb_format_report_init(dl_arg->cb_format_report_init_arg))
        return FT_CALLBACK_ERROR;
    if (dl_arg->cb_format_report && dl_arg->cb_format_report(100, dl_arg->cb_format_report_arg))
        return FT_CALLBACK_ERROR;
    if (dl_arg->cb_download_flash_init && dl_arg->cb_download_flash_init(dl_arg->cb_download_flash_init_arg))
        return FT_CALLBACK_ERROR;
    return transfer((unsigned)dl->rom_size, dl->packet ? dl->packet : 256, dl_arg->cb_download_flash, dl_arg->cb_download_flash_arg, stop);
}
