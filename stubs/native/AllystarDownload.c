/*
 * Stand-in for the ALLYSTAR module vendor's native download library, which cannot be had here,
 * exporting what ALLYSTARHelper binds. A download reads the firmware file of its channel in twenty
 * steps and keeps the channel's progress; no module is attached, so each step takes the time its
 * bytes would take on a serial line at the download baud rate (ten bits a byte).
 * Failures: an unknown channel (-1) or download type (-2), a firmware file that cannot be read (-3)
 * or is empty (-4).
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define CHANNELS 4

static struct {
    int dlType;
    volatile double progress;
    char port[128];
} channel[CHANNELS];

int ALLYSTAR_Init(void)
{
    for (int i = 0; i < CHANNELS; i++) {
        channel[i].dlType = -1;
        channel[i].progress = 0;
        channel[i].port[0] = 0;
    }
    return 0;
}

int ALLYSTAR_DownLoad(int dlType, const char *port, int testBaud, int dlBaud, const char *file, int ch)
{
    if (ch < 0 || ch >= CHANNELS)
        return -1;
    if (dlType < 0 || dlType > 1)
        return -2;
    FILE *firmware = fopen(file, "rb");
    if (!firmware)
        return -3;
    fseek(firmware, 0, SEEK_END);
    long size = ftell(firmware), done = 0;
    rewind(firmware);
    if (size <= 0) {
        fclose(firmware);
        return -4;
    }
    channel[ch].dlType = dlType;
    channel[ch].progress = 0;
    snprintf(channel[ch].port, sizeof channel[ch].port, "%s", port);
    char block[4096];
    long step = size / 20 + 1;
    while (done < size) {
        long n = 0;
        while (n < step && done < size) {
            size_t got = fread(block, 1, step - n < (long)sizeof block ? (size_t)(step - n) : sizeof block, firmware);
            if (!got)
                break;
            n += got;
            done += got;
        }
        if (dlBaud > 0)
            usleep((useconds_t)(n * 10 * 1000000LL / dlBaud));
        channel[ch].progress = (double)done / size;
        if (feof(firmware) || ferror(firmware))
            break;
    }
    fclose(firmware);
    return done == size ? 0 : -3;
}

double ALLYSTAR_GetProgress(int dlType, int ch)
{
    if (ch < 0 || ch >= CHANNELS || channel[ch].dlType != dlType)
        return 0;
    return channel[ch].progress;
}
