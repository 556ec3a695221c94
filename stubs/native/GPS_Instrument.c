/*
 * Stand-in for the GPS signal generator vendor's GPS_Instrument.dll, which cannot be had here: a
 * plain instrument that keeps what the calls set. Its exports carry plain names; MyNI.dll.config
 * maps the C++-mangled entry points that GPSInstrumentHelper binds onto them (a mangled name with
 * "@@" cannot be an ELF symbol). The basic setup gives eight channels the satellites PRN 1 to 8;
 * a satellite is in use while the signal is on and its channel has a power set.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>

#define CHANNELS 8

typedef void (*show_init_message)(const uint16_t *message, unsigned char newLine, void *userArgument);

static int ready;
static int svid[CHANNELS];
static double power[CHANNELS];
static int signalOn;

static void report(show_init_message callback, void *userArgument, const char *text)
{
    uint16_t wide[128];
    int i = 0;
    for (; text[i] && i < 127; i++)
        wide[i] = (unsigned char)text[i];
    wide[i] = 0;
    if (callback)
        callback(wide, 1, userArgument);
}

int INIT_GPS_Tester(int gpibId, int primaryAddress, int secondaryAddress, show_init_message callback, void *userArgument)
{
    char text[128];
    ready = gpibId >= 0 && primaryAddress >= 0 && primaryAddress <= 30 && secondaryAddress >= 0 && secondaryAddress <= 30;
    if (ready)
        snprintf(text, sizeof text, "GPS tester at GPIB%d::%d::%d ready", gpibId, primaryAddress, secondaryAddress);
    else
        snprintf(text, sizeof text, "No GPS tester at GPIB%d::%d::%d", gpibId, primaryAddress, secondaryAddress);
    report(callback, userArgument, text);
    return ready;
}

void INIT_GPS_BASIC(void)
{
    for (int i = 0; i < CHANNELS; i++) {
        svid[i] = ready ? i + 1 : 0;
        power[i] = NAN;
    }
    signalOn = 0;
}

void Get_GPS_Satellite_SVID(int count, int *svids)
{
    int used = 0;
    for (int i = 0; i < CHANNELS && used < count; i++)
        if (signalOn && svid[i] && !isnan(power[i]))
            svids[used++] = svid[i];
}

void Set_GPS_Satellite_Power(int count, double *powers)
{
    for (int i = 0; i < CHANNELS; i++)
        power[i] = i < count ? powers[i] : NAN;
}

void Turn_Off_GPS_State(void)
{
    signalOn = 0;
}

void Turn_On_GPS_State(void)
{
    signalOn = ready;
}
