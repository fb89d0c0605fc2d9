// STAND-IN for the PWM card's library (a device, not rebuilt here): eight channels per card, each
// keeping its frequency, duty cycle and run state as set. Init gives 0 only for a slot that holds
// the card in modules.conf; its firmware comes from there too.
using System;
using System.Collections.Generic;

namespace pac8088WNet
{
    public static class pac8088W
    {
        private class Channel
        {
            public int freq;
            public float duty;
            public int run;
        }

        private static Dictionary<int, Channel[]> cards = new Dictionary<int, Channel[]>();

        private static Channel Ch(short slot, short ch)
        {
            Channel[] card;
            return (cards.TryGetValue(slot, out card) && ch >= 0 && ch < card.Length) ? card[ch] : new Channel();
        }

        public static short Init(short slot)
        {
            if (!Platform.Holds(slot, "8088W"))
            {
                return -1;
            }
            if (!cards.ContainsKey(slot))
            {
                cards[slot] = new Channel[8];
                for (int i = 0; i < 8; i++)
                {
                    cards[slot][i] = new Channel();
                }
            }
            return 0;
        }

        public static int LibVersion()
        {
            return 0x0100;
        }

        public static int FirmwareVersion(short slot)
        {
            return Platform.Firmware(slot);
        }

        public static void SetPWM(short slot, short ch, int freq, float duty)
        {
            Ch(slot, ch).freq = freq;
            Ch(slot, ch).duty = duty;
        }

        public static void SetStart(short slot, short ch, int run)
        {
            Ch(slot, ch).run = run;
        }

        public static void ReadPWM(short slot, short ch, ref int freq, ref float duty, ref int run)
        {
            freq = Ch(slot, ch).freq;
            duty = Ch(slot, ch).duty;
            run = Ch(slot, ch).run;
        }
    }
}
