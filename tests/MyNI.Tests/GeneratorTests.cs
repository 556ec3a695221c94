/*
 * Checks the MyNI tester helpers apart from the window: start-up of the GPIB GPS tester and its
 * satellite list, then IQ tester sessions. IQ calls return true on success and throw an Exception
 * whose message names the error code. The IQ tests rely on call order, since each step is accepted
 * only after the steps before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MyNI;
using Xunit;
using IQ = MyNI.IQmeasureHelper;

public class GeneratorTests
{
	[Fact]
	public void Gps_tester_init_reports_through_its_callback_and_refuses_a_bad_address()
	{
		List<string> messages = new List<string>();
		GPSInstrumentHelper.ShowInitMessage show = (text, newLine, argument) => messages.Add(text);
		// Address 28 on board 0 answers and 31 does not. Each result reaches the callback as one
		// message naming the GPIB resource.
		Assert.True(GPSInstrumentHelper.InitGPSTester(0, 28, 0, show, IntPtr.Zero));
		Assert.False(GPSInstrumentHelper.InitGPSTester(0, 31, 0, show, IntPtr.Zero));
		Assert.Equal(new[] { "GPS tester at GPIB0::28::0 ready", "No GPS tester at GPIB0::31::0" }, messages);
	}

	[Fact]
	public void Gps_satellites_are_in_use_while_powered_and_the_signal_is_on()
	{
		Assert.True(GPSInstrumentHelper.InitGPSTester(0, 28, 0, null, IntPtr.Zero));
		GPSInstrumentHelper.InitGPSBasic();
		// Powers are set for three satellites, but none is listed until the signal is turned on.
		GPSInstrumentHelper.SetGPSSatellitePower(3, new[] { -130.0, -131.5, -140.0 });
		Assert.Equal(new int[8], GPSInstrumentHelper.GetGPSSatelliteSVID(8));
		GPSInstrumentHelper.TurnOnGPSState();
		// Both lists come back with eight entries. The count only limits how many are filled, so
		// asking for 2 gives SVIDs 1 and 2 followed by six zeros.
		Assert.Equal(new[] { 1, 2, 3, 0, 0, 0, 0, 0 }, GPSInstrumentHelper.GetGPSSatelliteSVID(8));
		Assert.Equal(new[] { 1, 2, 0, 0, 0, 0, 0, 0 }, GPSInstrumentHelper.GetGPSSatelliteSVID(2));
		GPSInstrumentHelper.TurnOffGPSState();
		Assert.Equal(new int[8], GPSInstrumentHelper.GetGPSSatelliteSVID(8));
	}

	[Fact]
	public void Iq_tester_gps_session_from_init_to_terminate()
	{
		Assert.True(IQ.Init(IQ.IQTESTER_TYPE.IQTYPE_XEL, 0));
		// Init alone does not reach a tester, so the version text reports a failed connection
		// until InitTester succeeds.
		Assert.Equal("The tester connect fail", IQ.GetVersion());
		Assert.Equal("ERR_INVALID_IP_ADDRESS", Assert.Throws<Exception>(() => IQ.InitTester("")).Message);
		Assert.True(IQ.InitTester("iq-tester"));
		Assert.StartsWith("IQmeasure stand-in, tester type 1 at iq-tester", IQ.GetVersion());
		// Channel settings are refused before GPSSetActivate.
		Assert.Equal("ERR_GPS", Assert.Throws<Exception>(() => IQ.GPSSetChannelInfo(0, 5, -130, 0)).Message);

		Assert.True(IQ.GPSSetActivate());
		// Playing needs a loaded scenario, and an empty scenario name fails to load.
		Assert.Equal("ERR_NAV_PLAY_SCENARIO_FILE_FAILED", Assert.Throws<Exception>(() => IQ.GPSPlayScenarioFile(-130, 2)).Message);
		Assert.Equal("ERR_NAV_LOAD_SCENARIO_FILE_FAILED", Assert.Throws<Exception>(() => IQ.GPSLoadScenarioFile("", IQ.IQV_GPS_TRIGGER_STATE.IQV_TRIGGER_STATE_INT)).Message);
		Assert.True(IQ.GPSLoadScenarioFile("static_6sv.scen", IQ.IQV_GPS_TRIGGER_STATE.IQV_TRIGGER_STATE_INT));
		Assert.True(IQ.GPSPlayScenarioFile(-130, 2));
		Assert.True(IQ.GPSSetChannelInfo(IQ.IQV_GPS_CHANNEL_NUMBER.IQV_GPS_CHANNEL_NUMBER_6, 17, -135.5, IQ.IQV_GPS_MODULATION_STATE.IQV_MODULATION_STATE_ON));
		int satellite = 0;
		double power = 0;
		IQ.IQV_GPS_MODULATION_STATE modulation = 0;
		// Channel 6 hands back, through its ref arguments, the satellite 17, power -135.5 and
		// modulation on that were set just before.
		Assert.True(IQ.GPSGetChannelInfo(IQ.IQV_GPS_CHANNEL_NUMBER.IQV_GPS_CHANNEL_NUMBER_6, ref satellite, ref power, ref modulation));
		Assert.Equal(Tuple.Create(17, -135.5, IQ.IQV_GPS_MODULATION_STATE.IQV_MODULATION_STATE_ON), Tuple.Create(satellite, power, modulation));
		// A third argument of 2 is refused and 0 is accepted.
		Assert.Equal("ERR_INVALID_PARAM_SETTING", Assert.Throws<Exception>(() => IQ.GPSContinueWave(-125, 2, 2, 0)).Message);
		Assert.True(IQ.GPSContinueWave(-125, 2, 0, 0));
		Assert.True(IQ.GPSSetDeactivate());
		// A second deactivation fails, and after Terminate even activation reports the library as
		// not initialised.
		Assert.Equal("ERR_NAV_DEACTIVATE_FAILED", Assert.Throws<Exception>(() => IQ.GPSSetDeactivate()).Message);
		Assert.True(IQ.Terminate());
		Assert.Equal("ERR_NOT_INITIALIZED", Assert.Throws<Exception>(() => IQ.GPSSetActivate()).Message);
	}

	[Fact]
	public void Iq_tester_vsg_and_vsa_capture()
	{
		IQ.Init(IQ.IQTESTER_TYPE.IQTYPE_2010, 0);
		IQ.InitTester("iq-tester");
		// A VSG power of 20 exceeds the limit, while -60 is accepted.
		Assert.Equal("ERR_VSG_POWER_EXCEED_LIMIT", Assert.Throws<Exception>(() => IQ.SetVSG(1575.42e6, 20, 2, false, 0)).Message);
		Assert.True(IQ.SetVSG(1575.42e6, -60, 2, false, 0));
		// TxDone needs the VSG RF port turned on by EnableVsgRF first.
		Assert.Equal("ERR_VSG_PORT_IS_OFF", Assert.Throws<Exception>(() => IQ.TxDone()).Message);
		Assert.True(IQ.EnableVsgRF(1));
		Assert.True(IQ.TxDone());
		// RF port 7 is refused and port 3 is accepted.
		Assert.Equal("ERR_INVALID_RF_PORT_SETTING", Assert.Throws<Exception>(() => IQ.SetVsa(1575.42e6, -20, 7, 0, -25, 10e-6, 0)).Message);
		Assert.True(IQ.SetVsa(1575.42e6, -20, 3, 0, -25, 10e-6, 0));
		string file = Path.GetTempFileName();
		// Before a trigger is armed there is nothing to save or check.
		Assert.Equal("ERR_NO_CAPTURE_DATA", Assert.Throws<Exception>(() => IQ.SaveVsaSignalFile(file)).Message);
		Assert.Equal("ERR_NO_CAPTURE_DATA", Assert.Throws<Exception>(() => IQ.VsaDataCapture(1e-3, 1, 80e6, 0, IQ.IQMEASURE_CAPTURE_NONBLOCKING_STATES.CHECK_DATA)).Message);
		// Arming and then checking gives a capture of 1 ms at 80e6 samples per second: 1e-3 × 80e6
		// = 80000 samples, which the saved file records.
		Assert.True(IQ.VsaDataCapture(1e-3, 1, 80e6, 0, IQ.IQMEASURE_CAPTURE_NONBLOCKING_STATES.ARM_TRIGGER));
		Assert.True(IQ.VsaDataCapture(1e-3, 1, 80e6, 0, IQ.IQMEASURE_CAPTURE_NONBLOCKING_STATES.CHECK_DATA));
		Assert.True(IQ.SaveVsaSignalFile(file));
		Assert.Contains("samples=80000", File.ReadAllText(file));
		// No analysis has run, so vector results are refused, while LP_Agc returns -20, the value
		// passed to SetVsa.
		Assert.Equal("ERR_NO_ANALYSIS_RESULT_AVAILABLE", Assert.Throws<Exception>(() => new IQ().LP_GetVectorMeasurement("evm", 1)).Message);
		Assert.Equal(-20f, new IQ().LP_Agc(0));
		File.Delete(file);
	}
}
