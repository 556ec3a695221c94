/*
 * Stand-in for the GOKE maker's FlashTool_Core.dll, which cannot be had here, exporting what
 * GokeDownload binds. ProgramOpen reads the flash image; each channel (0 to 3) opens its port,
 * then ProgramStart burns the image in twenty steps while Get_ProgramWorkingStatus reports 1 and
 * Get_ProgramBurnBytes the bytes and percent done; the status stays 1 until the caller has read
 * the whole image as burnt. No module is attached, so nothing is sent.
 * Errors: -1 for an unknown channel, -2 for a channel whose port is not open, -3 for an image
 * that cannot be read, -4 for no image.
 */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

#define CHANNELS 4

static const int baudrates[] = { 0, 921600, 460800, 230400, 115200, 57600, 38400, 19200, 14400, 9600, 4800, 2400, 1200, 300, 110 };
static long imageSize = -1;
static struct {
    int open, port, baudrate;
    volatile int working, burnt, percent;
} channel[CHANNELS];

void FindSerialPortBaudRateByMode(int mode, int *baudrate)
{
    *baudrate = mode > 0 && mode < (int)(sizeof baudrates / sizeof *baudrates) ? baudrates[mode] : 0;
}

int OpenSerialPort(int ch, int comNo, int oriBaudRateMode, int highBaudRateMode)
{
    if (ch < 0 || ch >= CHANNELS)
        return -1;
    channel[ch].open = 1;
    channel[ch].port = comNo;
    FindSerialPortBaudRateByMode(highBaudRateMode, &channel[ch].baudrate);
    channel[ch].burnt = channel[ch].percent = 0;
    return 0;
}

int CloseSerialPort(int ch)
{
    if (ch < 0 || ch >= CHANNELS)
        return -1;
    if (!channel[ch].open)
        return -2;
    channel[ch].open = 0;
    return 0;
}

int ProgramOpen(const char *imageName)
{
    FILE *image = fopen(imageName, "rb");
    if (!image) {
        imageSize = -1;
        return -3;
    }
    fseek(image, 0, SEEK_END);
    imageSize = ftell(image);
    fclose(image);
    return 0;
}

int ProgramClose(void)
{
    imageSize = -1;
    return 0;
}

int ProgramStart(int ch)
{
    if (ch < 0 || ch >= CHANNELS)
        return -1;
    if (!channel[ch].open)
        return -2;
    if (imageSize < 0)
        return -4;
    channel[ch].working = 1;
    for (int step = 1; step <= 20; step++) {
        usleep(100000);
        channel[ch].burnt = (int)(imageSize * step / 20);
        channel[ch].percent = step * 5;
    }
    return 0;
}

int Get_ProgramWorkingStatus(int ch)
{
    return ch >= 0 && ch < CHANNELS ? channel[ch].working : -1;
}

int Get_ProgramBurnBytes(int ch, int *finishedBytes, int *percent)
{
    if (ch < 0 || ch >= CHANNELS)
        return -1;
    *percent = channel[ch].percent;
    *finishedBytes = channel[ch].burnt;
    if (*percent == 100)
        channel[ch].working = 0;
    return 0;
}
