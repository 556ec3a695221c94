/*
 * Stand-in for the IQ tester vendor's IQmeasure.dll, which cannot be had here: a plain tester that
 * keeps what the calls set and reports it back. Init, then connect, come before the tester's other
 * calls; the GPS calls need the GPS part activated; a capture comes before saving or analysing it.
 * A bad argument returns the error code that IQmeasureHelper turns into its exception message.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum {
    ERR_OK = 0, ERR_NO_CONNECTION = 1, ERR_NOT_INITIALIZED = 2, ERR_SAVE_WAVE_FAILED = 3,
    ERR_NO_CAPTURE_DATA = 9, ERR_NO_ANALYSIS_RESULT_AVAILABLE = 18, ERR_INVALID_IP_ADDRESS = 20,
    ERR_VSG_PORT_IS_OFF = 13, ERR_VSG_POWER_EXCEED_LIMIT = 27, ERR_INVALID_DATA_CAPTURE_RANGE = 31, ERR_GPS = 52,
    ERR_UNKNOWN_TESTER_TYPE = 54, ERR_INVALID_RF_PORT_SETTING = 65, ERR_INVALID_PACKET_COUNT = 66,
    ERR_EMPTY_WAVEFORM_NAME = 68, ERR_INVALID_PARAM_SETTING = 75, ERR_NAV_DEACTIVATE_FAILED = 89,
    ERR_NAV_LOAD_SCENARIO_FILE_FAILED = 95, ERR_NAV_PLAY_SCENARIO_FILE_FAILED = 96
};

static struct {
    int initialized, testerType, control, connected, gpsActive, playing, continuousWave, rfEnabled;
    int armed, captured, analysed, frameCount, vsgTrigger;
    char ip[64], scenario[260], modulation[260];
    double gpsPower, pathLoss, vsgFreq, vsgPower, vsaFreq, vsaAmpl, samplingTime, sampleFreq;
    int satellite[6], modulationState[6], vsgPort, vsaPort;
    double channelPower[6];
} t;

static int tester(void)
{
    return !t.initialized ? ERR_NOT_INITIALIZED : !t.connected ? ERR_NO_CONNECTION : ERR_OK;
}

static int gps(void)
{
    int err = tester();
    return err ? err : t.gpsActive ? ERR_OK : ERR_GPS;
}

int LP_Init(int type, int control)
{
    if (type < 0 || type > 16)
        return ERR_UNKNOWN_TESTER_TYPE;
    if (control < 0 || control > 1)
        return ERR_INVALID_PARAM_SETTING;
    memset(&t, 0, sizeof t);
    t.initialized = 1;
    t.testerType = type;
    t.control = control;
    return ERR_OK;
}

int LP_InitTester(const char *ip, int connectionType)
{
    if (!t.initialized)
        return ERR_NOT_INITIALIZED;
    if (!ip || !*ip || strlen(ip) >= sizeof t.ip)
        return ERR_INVALID_IP_ADDRESS;
    strcpy(t.ip, ip);
    t.connected = 1;
    return ERR_OK;
}

int LP_Term(void)
{
    if (!t.initialized)
        return ERR_NOT_INITIALIZED;
    memset(&t, 0, sizeof t);
    return ERR_OK;
}

char *LP_GetErrorString(int err)
{
    char text[32];
    snprintf(text, sizeof text, "IQmeasure error %d", err);
    return strdup(text);
}

int LP_GetVersion(char *buffer, int size)
{
    if (tester())
        snprintf(buffer, size, "%s", "");
    else
        snprintf(buffer, size, "IQmeasure stand-in, tester type %d at %s, hardware version: 1.10 Tester 1 firmware version: stand-in", t.testerType, t.ip);
    return !tester();
}

int LP_GPS_SetActivate(void)
{
    int err = tester();
    t.gpsActive = !err;
    return err;
}

int LP_GPS_SetDeactivate(void)
{
    int err = gps();
    if (err)
        return err == ERR_GPS ? ERR_NAV_DEACTIVATE_FAILED : err;
    t.gpsActive = t.playing = t.continuousWave = 0;
    return ERR_OK;
}

int LP_GPS_LoadScenarioFile(const char *fileName, int triggerState)
{
    int err = gps();
    if (err)
        return err;
    if (!fileName || !*fileName || strlen(fileName) >= sizeof t.scenario || triggerState < 0 || triggerState > 1)
        return ERR_NAV_LOAD_SCENARIO_FILE_FAILED;
    strcpy(t.scenario, fileName);
    return ERR_OK;
}

int LP_GPS_PlayScenarioFile(double powerDbm, double pathLossDb)
{
    int err = gps();
    if (err)
        return err;
    if (!*t.scenario)
        return ERR_NAV_PLAY_SCENARIO_FILE_FAILED;
    t.gpsPower = powerDbm;
    t.pathLoss = pathLossDb;
    t.playing = 1;
    t.continuousWave = 0;
    return ERR_OK;
}

int LP_GPS_ContinueWave(double powerDbm, double pathLossDb, int triggerState, int freqOffset)
{
    int err = gps();
    if (err)
        return err;
    if (triggerState < 0 || triggerState > 1)
        return ERR_INVALID_PARAM_SETTING;
    t.gpsPower = powerDbm;
    t.pathLoss = pathLossDb;
    t.continuousWave = 1;
    t.playing = 0;
    return ERR_OK;
}

int LP_GPS_SetData(const char *name, const char *value)
{
    int err = gps();
    return err ? err : (!name || !*name || !value) ? ERR_INVALID_PARAM_SETTING : ERR_OK;
}

int LP_GPS_SetChannelInfo(int channel, int satellite, double powerDbm, int modulationState)
{
    int err = gps();
    if (err)
        return err;
    if (channel < 0 || channel > 5 || satellite < 1 || satellite > 32 || modulationState < 0 || modulationState > 1)
        return ERR_INVALID_PARAM_SETTING;
    t.satellite[channel] = satellite;
    t.channelPower[channel] = powerDbm;
    t.modulationState[channel] = modulationState;
    return ERR_OK;
}

int LP_GPS_GetChannelInfo(int channel, int *satellite, double *powerDbm, int *modulationState)
{
    int err = gps();
    if (err)
        return err;
    if (channel < 0 || channel > 5)
        return ERR_INVALID_PARAM_SETTING;
    *satellite = t.satellite[channel];
    *powerDbm = t.channelPower[channel];
    *modulationState = t.modulationState[channel];
    return ERR_OK;
}

int LP_SetVsg_GapPower(double freqHz, double powerDbm, int port, int gapPowerOff)
{
    int err = tester();
    if (err)
        return err;
    if (port < 1 || port > 4)
        return ERR_INVALID_RF_PORT_SETTING;
    if (powerDbm > 10)
        return ERR_VSG_POWER_EXCEED_LIMIT;
    t.vsgFreq = freqHz;
    t.vsgPower = powerDbm;
    t.vsgPort = port;
    return ERR_OK;
}

int LP_SetVsg(double freqHz, double powerDbm, int port, int gapPowerOff, double freqShiftHz)
{
    return LP_SetVsg_GapPower(freqHz + freqShiftHz, powerDbm, port, gapPowerOff);
}

int LP_SetVsg_Compensation(double dcErrI, double dcErrQ, double phaseErr, double gainErr, double delayErr)
{
    return tester();
}

int LP_EnableVsgRF(int enabled)
{
    int err = tester();
    if (!err)
        t.rfEnabled = enabled != 0;
    return err;
}

int LP_SetVsgModulation(const char *fileName, int loadInternalWaveform)
{
    int err = tester();
    if (err)
        return err;
    if (!fileName || !*fileName || strlen(fileName) >= sizeof t.modulation)
        return ERR_EMPTY_WAVEFORM_NAME;
    strcpy(t.modulation, fileName);
    return ERR_OK;
}

int LP_SetFrameCnt(int frameCount)
{
    int err = tester();
    if (err)
        return err;
    if (frameCount < 0)
        return ERR_INVALID_PACKET_COUNT;
    t.frameCount = frameCount;
    return ERR_OK;
}

int LP_SetVsgTriggerType(int trigger)
{
    int err = tester();
    if (!err)
        t.vsgTrigger = trigger;
    return err;
}

int LP_TxDone(void)
{
    int err = tester();
    return err ? err : t.rfEnabled ? ERR_OK : ERR_VSG_PORT_IS_OFF;
}

int LP_SetVsa(double freqHz, double amplDb, int port, double extAttenDb, double triggerLevelDb, double triggerPreTime, double freqShiftHz)
{
    int err = tester();
    if (err)
        return err;
    if (port < 1 || port > 4)
        return ERR_INVALID_RF_PORT_SETTING;
    t.vsaFreq = freqHz + freqShiftHz;
    t.vsaAmpl = amplDb;
    t.vsaPort = port;
    return ERR_OK;
}

int LP_SetVsaBluetooth(double freqHz, double amplDb, int port, double triggerLevelDb, double triggerPreTime)
{
    return LP_SetVsa(freqHz, amplDb, port, 0, triggerLevelDb, triggerPreTime, 0);
}

int LP_VsaDataCapture(double samplingTime, int triggerType, double sampleFreqHz, int ht40Mode, int nonBlockingState)
{
    int err = tester();
    if (err)
        return err;
    if (samplingTime <= 0 || sampleFreqHz <= 0)
        return ERR_INVALID_DATA_CAPTURE_RANGE;
    if (nonBlockingState == 1) {
        t.armed = 1;
        return ERR_OK;
    }
    if (nonBlockingState == 2 && !t.armed)
        return ERR_NO_CAPTURE_DATA;
    t.armed = t.analysed = 0;
    t.captured = 1;
    t.samplingTime = samplingTime;
    t.sampleFreq = sampleFreqHz;
    return ERR_OK;
}

int LP_SaveVsaSignalFile(const char *fileName)
{
    int err = tester();
    if (err)
        return err;
    if (!t.captured)
        return ERR_NO_CAPTURE_DATA;
    FILE *file = fileName && *fileName ? fopen(fileName, "w") : NULL;
    if (!file)
        return ERR_SAVE_WAVE_FAILED;
    fprintf(file, "frequency_hz=%.0f\namplitude_db=%.2f\nport=%d\nsampling_time_s=%g\nsample_rate_hz=%.0f\nsamples=%.0f\n",
            t.vsaFreq, t.vsaAmpl, t.vsaPort, t.samplingTime, t.sampleFreq, t.samplingTime * t.sampleFreq);
    fclose(file);
    return ERR_OK;
}

static int analyse(void)
{
    int err = tester();
    if (!err && !t.captured)
        err = ERR_NO_CAPTURE_DATA;
    t.analysed = !err;
    return err;
}

int LP_Analyze80211b(int eqTaps, int dcRemove, int method, double start, double stop) { return analyse(); }
int LP_Analyze80211ag(int phCorr, int chEstimate, int symTimCorr, int freqSync, int amplTrack, double start, double stop) { return analyse(); }
int LP_Analyze80211n(const char *type, const char *mode, int phaseCorr, int symTiming, int amplTracking, int decodePsdu,
                     int fullPacketChannelEst, const char *referenceFile, int packetFormat, int freqCorr, double start, double stop) { return analyse(); }
int LP_AnalyzeHT40Mask(void) { return analyse(); }
int LP_AnalyzeFFT(double nfft, double resBw, const char *windowType) { return analyse(); }
int LP_AnalyzeBluetooth(double dataRate, const char *analysisType) { return analyse(); }
int LP_AnalyzePower(double interval, double maxPowerDiffDb) { return analyse(); }

float LP_GetScalarMeasurement(const char *measurement, int index)
{
    return t.analysed ? (float)t.vsaAmpl : 0;
}

int LP_GetVectorMeasurement(const char *measurement, float *real, float *imag, int length)
{
    if (!t.analysed)
        return ERR_NO_ANALYSIS_RESULT_AVAILABLE;
    *real = (float)t.vsaAmpl;
    *imag = 0;
    return ERR_OK;
}

int LP_Agc(double *amplDb, int allTesters)
{
    int err = tester();
    if (!err)
        *amplDb = t.vsaAmpl;
    return err;
}
