/*
 * Checks the binding area by area: opening and closing, event queues, calls between channels,
 * dialling, DTMF settings, playback, recording, volume and mic switching. xUnit builds a new
 * instance for each Fact, so the constructor opens the card and Dispose closes it around every
 * test. Within a test the order of calls matters, because each channel keeps a queue that Next
 * reads oldest first. Dialling a digit reaches the channel of that number, as the call tests show.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace testm2
{
    /// <summary>
    /// Each part of the binding, run against the driver's stand-in in stubs/. All tests share the one
    /// card, so they stay in this one class, which runs them one at a time; each opens it afresh.
    /// </summary>
    public class PhoneRingTests : IDisposable
    {
        public PhoneRingTests()
        {
            Assert.Equal(4, PhoneRing.TV_Initialize());
            // The result is dropped, and reading the code clears it, so each test starts with no
            // error pending.
            PhoneRing.TV_GetLastError();
        }

        public void Dispose()
        {
            // Runs after every test, passed or failed, so the next constructor finds the card
            // closed.
            PhoneRing.TV_Disable();
        }

        /// <summary>
        /// Takes the channel's next event as a caller does; its type, or -1 when there is none.
        /// </summary>
        private static int Next(short iChannel, out PhoneRing.TEvent ee)
        {
            // A fresh event with its own 46-byte buffer each time, so nothing from an earlier read
            // stays in Buf.
            ee = new PhoneRing.TEvent { Data = new PhoneRing.EDATA { Buf = new byte[46] } };
            return PhoneRing.TV_GetEvent(iChannel, ref ee);
        }

        [Fact]
        public void OpensAndClosesTheCard()
        {
            PhoneRing.TV_EnableCryptOfSerial(false);
            PhoneRing.TV_EnableSoftWare(true);
            Assert.True(PhoneRing.TV_GetInitState(0));
            Assert.True(PhoneRing.TV_GetPcState(out _));
            Assert.Equal(1, PhoneRing.TV_GetDeviceNum());
            Assert.Equal(4, PhoneRing.TV_GetChannels());
            int serial = PhoneRing.TV_GetSerial(0);
            Assert.NotEqual(0, serial);
            var text = new StringBuilder(16);
            Assert.True(PhoneRing.TV_GetSerial(text));
            Assert.Equal(serial.ToString("X"), text.ToString());
            Assert.NotEqual(0, PhoneRing.Tma4drv_DLL_Version(""));
            PhoneRing.TV_OffHookCtrl(0);
            // TV_ReInit is expected to return false, yet the card stays open and channel 0 is back
            // on hook.
            Assert.False(PhoneRing.TV_ReInit());
            Assert.True(PhoneRing.TV_GetInitState(0));
            Assert.Equal(0, PhoneRing.TV_OffHookDetect(0));

            PhoneRing.TV_Disable();
            Assert.False(PhoneRing.TV_GetInitState(0));
            Assert.False(PhoneRing.TV_GetPcState(out _));
            Assert.Equal(0, PhoneRing.TV_GetDeviceNum());
            Assert.Equal(0, PhoneRing.TV_GetChannels());
            Assert.Equal(0, PhoneRing.TV_GetSerial(0));
            Assert.Equal(-1, Next(0, out _));
            // The first read clears any code. The off-hook call on the closed card then sets one,
            // and the second of the next two reads shows that reading resets it to 0.
            PhoneRing.TV_GetLastError();
            PhoneRing.TV_OffHookCtrl(0);
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            Assert.Equal(0, PhoneRing.TV_GetLastError());

            // TV_InitializeEX reopens the same four channels with the hook state reset.
            Assert.Equal(4, PhoneRing.TV_InitializeEX(0, false));
            Assert.Equal(0, PhoneRing.TV_OffHookDetect(0));
            Assert.Equal(0, PhoneRing.TV_GetLastError());
        }

        [Fact]
        public void ReadsAndClearsTheEvents()
        {
            Assert.True(PhoneRing.TV_RegMsgWnd(0, IntPtr.Zero, true));
            Assert.Equal(-1, Next(0, out _));
            PhoneRing.TV_OffHookCtrl(0);
            // The result 2 and the buffer "5#" show the leading a is not counted among the dialled
            // characters.
            Assert.Equal(2, PhoneRing.TV_StartDialEx(0, "a5#", false, true));
            Assert.Equal(PhoneRing.TEvent_DialEnd, Next(0, out var ee));
            Assert.Equal(0, ee.iChannel);
            Assert.Equal(PhoneRing.TEvent_DialEnd, ee.EventType);
            Assert.Equal(2, ee.Data.Result);
            Assert.Equal("5#\0", Encoding.ASCII.GetString(ee.Data.Buf, 0, 3));
            Assert.Equal(-1, Next(0, out _));

            PhoneRing.TV_StartDialEx(0, "1", false, true);
            // The 2 matches the events that dialling "1" queues in ChannelsCallAnswerAndHangUp:
            // DialEnd on channel 0 and Ring on channel 1. Both queues are then empty.
            Assert.Equal(2, PhoneRing.TV_ClearEvent());
            Assert.Equal(-1, Next(0, out _));
            Assert.Equal(-1, Next(1, out _));
            Assert.Equal(0, PhoneRing.TV_GetLastError());
            // The upper 16 bits come back unsigned: 0x12345678 gives 0x1234, and -1, with all bits
            // set, gives 0xFFFF rather than -1.
            Assert.Equal(0x1234, PhoneRing.TV_GetHighWORD(0x12345678));
            Assert.Equal(0xFFFF, PhoneRing.TV_GetHighWORD(-1));
        }

        [Fact]
        public void ChannelsCallAnswerAndHangUp()
        {
            PhoneRing.TV_SetOffHookType(true);
            PhoneRing.TV_GetPcState(out int pcState);
            Assert.Equal(0x83, pcState);
            PhoneRing.TV_OffHookCtrl(0);
            Assert.Equal(1, PhoneRing.TV_OffHookDetect(0));
            PhoneRing.TV_GetPcState(out pcState);
            // Taking channel 0 off hook moves the state from 0x83 to 0xC3, which sets bit 0x40.
            Assert.Equal(0xC3, pcState);
            PhoneRing.TV_StartDialEx(0, "1", false, true);
            Assert.Equal(1, PhoneRing.TV_RingDetect(1));
            Assert.Equal(PhoneRing.TEvent_Ring, Next(1, out var ring));
            Assert.Equal(1, ring.iChannel);
            Assert.False(PhoneRing.TV_IsTalkState());
            PhoneRing.TV_OffHookCtrl(1);
            // Answering stops the ring and turns the talk state on, and a talking channel reports
            // no dial signal.
            Assert.Equal(0, PhoneRing.TV_RingDetect(1));
            Assert.True(PhoneRing.TV_IsTalkState());
            Assert.False(PhoneRing.TV_CheckDialSignal());
            PhoneRing.TV_HangUpCtrl(1);
            Assert.Equal(0, PhoneRing.TV_OffHookDetect(1));
            Assert.False(PhoneRing.TV_IsTalkState());
            // Hanging up channel 1 queues HangUp on channel 0, behind the DialEnd its dial already
            // queued.
            Assert.Equal(PhoneRing.TEvent_DialEnd, Next(0, out _));
            Assert.Equal(PhoneRing.TEvent_HangUp, Next(0, out _));

            PhoneRing.TV_StartDialEx(0, "3", false, true);
            // The caller hangs up before channel 3 answers, so the ring stops and channel 3 gets
            // Ring then HangUp.
            PhoneRing.TV_HangUpCtrl(0);
            Assert.Equal(0, PhoneRing.TV_RingDetect(3));
            Assert.Equal(PhoneRing.TEvent_Ring, Next(3, out _));
            Assert.Equal(PhoneRing.TEvent_HangUp, Next(3, out _));

            // With four channels, 4 and -1 are out of range, and each sets the error code.
            Assert.Equal(0, PhoneRing.TV_OffHookDetect(4));
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            PhoneRing.TV_OffHookCtrl(-1);
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
        }

        [Fact]
        public void BusyChannelAndRingDetectionOff()
        {
            PhoneRing.TV_OffHookCtrl(0);
            PhoneRing.TV_OffHookCtrl(2);
            PhoneRing.TV_StartDialEx(0, "2", false, true);
            Assert.Equal(PhoneRing.TEvent_DialEnd, Next(0, out _));
            // Channel 2 is already off hook, so the caller gets Busy after DialEnd and channel 2
            // gets nothing.
            Assert.Equal(PhoneRing.TEvent_Busy, Next(0, out _));
            Assert.Equal(-1, Next(2, out _));

            // With ring detection off no Ring is reported or queued, but answering channel 3 still
            // connects.
            PhoneRing.TV_EnableRing(false);
            PhoneRing.TV_StartDialEx(0, "3", false, true);
            Assert.Equal(0, PhoneRing.TV_RingDetect(3));
            Assert.Equal(-1, Next(3, out _));
            PhoneRing.TV_OffHookCtrl(3);
            Assert.True(PhoneRing.TV_IsTalkState());
        }

        [Fact]
        public void DialsStopsAndFinishesADial()
        {
            PhoneRing.TV_SetSendDTMFSpeed(6);
            PhoneRing.TV_SetDialVolLevel(0xc);
            PhoneRing.TV_SetBusyNum(20);
            // Channel 0 is on hook, so the dial returns 0, sets the error and queues nothing.
            Assert.Equal(0, PhoneRing.TV_StartDialEx(0, "123", false, true));
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            Assert.Equal(-1, Next(0, out _));
            PhoneRing.TV_OffHookCtrl(0);
            Assert.True(PhoneRing.TV_CheckDialSignal());
            Assert.Equal(0, PhoneRing.TV_StartDialEx(0, "aC", false, true));

            // With the last argument false this dial stays pending. TV_DialRest reports 4 left and
            // no dial signal shows, until TV_StopDial drops them without a DialEnd.
            Assert.Equal(3, PhoneRing.TV_StartDialEx(0, "aC3233", false, false));
            Assert.Equal(4, PhoneRing.TV_DialRest(0));
            Assert.False(PhoneRing.TV_CheckDialSignal());
            PhoneRing.TV_StopDial(0);
            Assert.Equal(0, PhoneRing.TV_DialRest(0));
            Assert.Equal(-1, Next(0, out _));

            Assert.Equal(3, PhoneRing.TV_StartDialEx(0, "*9", false, false));
            Assert.Equal(PhoneRing.TEvent_DialEnd, Next(0, out var ee));
            // The event's Result of 2 is the count used to read "*9" back from Buf.
            Assert.Equal("*9", Encoding.ASCII.GetString(ee.Data.Buf, 0, ee.Data.Result));
            Assert.Equal(0, PhoneRing.TV_DialRest(0));
            Assert.True(PhoneRing.TV_CheckDialSignal());
        }

        [Fact]
        public void KeepsDtmfAndSignalSettings()
        {
            Assert.Equal(0.8, PhoneRing.TV_SetDTMFParam(2, 1, 0.8, 1));
            Assert.Equal(0.8, PhoneRing.TV_SetDTMFParam(1, 1, 0, 1));
            Assert.Equal(0.0, PhoneRing.TV_SetDTMFParam(1, 0, 0, 1));
            PhoneRing.TV_SetCheckDTMFLevel(1);
            PhoneRing.TV_OffHookCtrl(0);
            var head = new StringBuilder(8);
            // Before a setting is made it returns nonzero. A third argument of 8 is rejected,
            // while 7 makes it return 0 and write "7" into head. After the hang-up it returns
            // nonzero again.
            Assert.NotEqual(0, PhoneRing.VS_GetSigFreq(head, head.Capacity));
            Assert.False(PhoneRing.VS_SetSigFreq(350, 440, 8));
            Assert.True(PhoneRing.VS_SetSigFreq(350, 440, 7));
            Assert.Equal(0, PhoneRing.VS_GetSigFreq(head, head.Capacity));
            Assert.Equal("7", head.ToString());
            PhoneRing.TV_HangUpCtrl(0);
            Assert.NotEqual(0, PhoneRing.VS_GetSigFreq(head, head.Capacity));
        }

        [Fact]
        public void PlaysAFile()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[100]);
            // Starting at 10 with length 50 on the 100-byte file gives a Result of 50. The fifth
            // argument true takes the channel off hook.
            Assert.NotEqual(0, PhoneRing.TV_StartPlayFile(0, path, 10, 50, true, false, false, 0));
            Assert.Equal(1, PhoneRing.TV_OffHookDetect(0));
            Assert.Equal(PhoneRing.TEvent_PlayEnd, Next(0, out var ee));
            Assert.Equal(50, ee.Data.Result);

            // Length 0 with the sixth argument true queues nothing until the stop. Its PlayEnd
            // Result is 90, the 100 bytes less the start of 10. A second stop returns 0.
            Assert.NotEqual(0, PhoneRing.TV_StartPlayFile(0, path, 10, 0, false, true, false, 0));
            Assert.Equal(-1, Next(0, out _));
            Assert.NotEqual(0, PhoneRing.TV_StopPlayFile(0, 0));
            Assert.Equal(PhoneRing.TEvent_PlayEnd, Next(0, out ee));
            Assert.Equal(90, ee.Data.Result);
            Assert.Equal(0, PhoneRing.TV_StopPlayFile(0, 0));

            // A missing file returns 0 and sets the error, and channel 1 stays on hook despite the
            // fifth argument.
            Assert.Equal(0, PhoneRing.TV_StartPlayFile(1, path + ".missing", 0, 0, true, false, false, 0));
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            Assert.Equal(0, PhoneRing.TV_OffHookDetect(1));
            File.Delete(path);

            // Open and close each succeed once and return false when repeated.
            Assert.True(PhoneRing.TV_OpenDoPlay(0));
            Assert.False(PhoneRing.TV_OpenDoPlay(0));
            Assert.True(PhoneRing.TV_CloseDoPlay(0));
            Assert.False(PhoneRing.TV_CloseDoPlay(0));
        }

        [Fact]
        public void RecordsWhatTheChannelPlays()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string played = Path.Combine(dir, "in.pcm"), recorded = Path.Combine(dir, "out.pcm");
            byte[] sound = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(played, sound);
            PhoneRing.TV_SetSileLength(15);
            var name = new StringBuilder("out.pcm", 260);
            // Before any recording the name lookup returns 0, and stopping with nothing recorded
            // returns 0.
            Assert.Equal(0, PhoneRing.TV_GetSoundRecordFilePath(name, 0));
            Assert.Equal(0, PhoneRing.TV_StopRecordFile(0, 0, false));

            // The last argument of 30 limits the recording. After the stop, channel 0 holds two
            // PlayEnd events: the playback with Result 100, then the recording with Result 30.
            Assert.NotEqual(0, PhoneRing.TV_StartRecordFile(0, recorded, 0, 30));
            PhoneRing.TV_StartPlayFile(0, played, 0, 0, false, false, false, 0);
            Assert.NotEqual(0, PhoneRing.TV_StopRecordFile(0, 0, false));
            Assert.Equal(PhoneRing.TEvent_PlayEnd, Next(0, out var ee));
            Assert.Equal(100, ee.Data.Result);
            Assert.Equal(PhoneRing.TEvent_PlayEnd, Next(0, out ee));
            Assert.Equal(30, ee.Data.Result);
            // The file holds only the first 30 played bytes, 0 to 29.
            Assert.Equal(sound.Take(30), File.ReadAllBytes(recorded));
            // Looked up by name, the recording returns 7, the length of "out.pcm", and the builder
            // is rewritten to the full path. Mode 1 returns the directory's length instead, and
            // in.pcm, which was only played, is not found.
            Assert.Equal(7, PhoneRing.TV_GetSoundRecordFilePath(name, 0));
            Assert.Equal(recorded, name.ToString());
            Assert.Equal(dir.TrimEnd('/').Length, PhoneRing.TV_GetSoundRecordFilePath(new StringBuilder("out.pcm", 260), 1));
            Assert.Equal(0, PhoneRing.TV_GetSoundRecordFilePath(new StringBuilder("in.pcm", 260), 0));

            // A path in a missing directory returns 0 and sets the error.
            Assert.Equal(0, PhoneRing.TV_StartRecordFile(0, Path.Combine(dir, "no", "such.pcm"), 0, 0));
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            Assert.NotEqual(0, PhoneRing.TV_StartRecordFile(0, recorded, 0, 0));
            // Closing and reopening the card drops the recording started just before, so the stop
            // returns 0.
            PhoneRing.TV_Disable();
            Assert.Equal(4, PhoneRing.TV_Initialize());
            Assert.Equal(0, PhoneRing.TV_StopRecordFile(0, 0, false));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void KeepsTheVolumeWithinRange()
        {
            PhoneRing.TV_SetVolume(9, 0);
            // Volume is clamped to 0..15, so 20 reads back 15 and -3 reads back 0. Channel 7 is
            // accepted here, but 8 returns -1.
            Assert.Equal(9, PhoneRing.TV_GetVolume(0));
            PhoneRing.TV_SetVolume(20, 7);
            Assert.Equal(15, PhoneRing.TV_GetVolume(7));
            PhoneRing.TV_SetVolume(-3, 7);
            Assert.Equal(0, PhoneRing.TV_GetVolume(7));
            Assert.Equal(-1, PhoneRing.TV_GetVolume(8));
        }

        [Fact]
        public void SwitchesTheMicAndSpeaker()
        {
            Assert.True(PhoneRing.TV_GetTelState(3));
            // Channel 3 is the last of four, so 4 fails and sets the error.
            Assert.False(PhoneRing.TV_GetTelState(4));
            Assert.NotEqual(0, PhoneRing.TV_GetLastError());
            PhoneRing.TV_SetLocalTelSpeed(1, true);
            // These two calls accept -1 as the channel, while 4 is rejected.
            Assert.True(PhoneRing.TV_EnableMic(-1, false));
            Assert.True(PhoneRing.TV_EnableEchoCanceller(-1, true));
            Assert.False(PhoneRing.TV_EnableEchoCanceller(4, true));

            Assert.False(PhoneRing.TV_IsMicSpkEnable());
            Assert.True(PhoneRing.TV_EnableMicSpk(2, true));
            Assert.True(PhoneRing.TV_IsMicSpkEnable());
            // Unlike TV_EnableMic, TV_EnableMicSpk rejects -1, so the state stays on until channel
            // 2 is switched off.
            Assert.False(PhoneRing.TV_EnableMicSpk(-1, false));
            Assert.True(PhoneRing.TV_EnableMicSpk(2, false));
            Assert.False(PhoneRing.TV_IsMicSpkEnable());
        }
    }
}
