/*
 * Runs one scripted call through the PhoneRing binding and prints each return value. The channel
 * count from TV_Initialize bounds both the ring scan and the event drain. `answered` carries the
 * one channel picked up during the scan through to its hang-up. Every other call sits between
 * TV_Initialize and TV_Disable.
 */
using System;
using System.Linq;
using System.Text;

namespace testm2
{
    /// <summary>
    /// The library's example: opens the card, dials the number given as its first argument from
    /// channel 0, answers the channel that rings, records channel 0 into the third argument's file
    /// while it plays the second's, hangs up and reads every channel's events.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // With fewer than three arguments it prints the usage line and exits with code 1
            // before the card is opened.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: dotnet run --project example -- number play-file record-file");
                return 1;
            }
            // The result is used as the channel count, so if it is zero or negative neither loop
            // below runs.
            int channels = PhoneRing.TV_Initialize();
            Console.WriteLine("TV_Initialize: " + channels + " channels");
            Console.WriteLine("TV_RegMsgWnd(0): " + PhoneRing.TV_RegMsgWnd(0, IntPtr.Zero, true));

            // Channel 0 goes off hook first, because the tests expect a dial from an on-hook
            // channel to return 0.
            PhoneRing.TV_OffHookCtrl(0);
            Console.WriteLine("TV_StartDialEx(0, \"" + args[0] + "\"): " + PhoneRing.TV_StartDialEx(0, args[0], false, true));
            short answered = -1;
            for (short ch = 0; ch < channels; ch++)
            {
                int ring = PhoneRing.TV_RingDetect(ch);
                Console.WriteLine("TV_RingDetect(" + ch + "): " + ring);
                // Only the first ringing channel is answered. Any later one is logged and left
                // ringing.
                if (ring == 1 && answered < 0)
                {
                    PhoneRing.TV_OffHookCtrl(ch);
                    answered = ch;
                    Console.WriteLine("channel " + ch + " answers, TV_IsTalkState: " + PhoneRing.TV_IsTalkState());
                }
            }

            // Recording starts before playback so the played sound is captured. A result of 0 is
            // treated as failure.
            int recording = PhoneRing.TV_StartRecordFile(0, args[2], 0, 0);
            Console.WriteLine(recording == 0 ? "recording to " + args[2] + " failed" : "TV_StartRecordFile: " + recording);
            int playing = PhoneRing.TV_StartPlayFile(0, args[1], 0, 0, false, false, false, 0);
            Console.WriteLine(playing == 0 ? "playing " + args[1] + " failed" : "TV_StartPlayFile: " + playing);
            if (recording != 0)
            {
                Console.WriteLine("TV_StopRecordFile: " + PhoneRing.TV_StopRecordFile(0, 0, false));
            }
            if (answered >= 0)
            {
                PhoneRing.TV_HangUpCtrl(answered);
            }

            var ee = new PhoneRing.TEvent { Data = new PhoneRing.EDATA { Buf = new byte[46] } };
            for (short ch = 0; ch < channels; ch++)
            {
                while (PhoneRing.TV_GetEvent(ch, ref ee) != -1)
                {
                    // Finds the public TEvent_ field whose value equals the event type, leaving
                    // name null when none matches. The cast needs every such field to hold an int.
                    string name = typeof(PhoneRing).GetFields().FirstOrDefault(f => f.Name.StartsWith("TEvent_") && (int)f.GetValue(null) == ee.EventType)?.Name;
                    // Trailing NULs are trimmed, so a dial-end event prints its dialled characters
                    // and an empty buffer prints none.
                    string digits = Encoding.ASCII.GetString(ee.Data.Buf).TrimEnd('\0');
                    Console.WriteLine("channel " + ee.iChannel + ": " + name + " (" + ee.EventType + "), Result " + ee.Data.Result + (digits.Length > 0 ? ", digits " + digits : ""));
                }
            }
            // Channel 0, still off hook from the dial, is hung up only after every queue has been
            // read.
            PhoneRing.TV_HangUpCtrl(0);
            PhoneRing.TV_Disable();
            Console.WriteLine("TV_Disable: card closed");
            return 0;
        }
    }
}
