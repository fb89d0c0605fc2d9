// STAND-IN for the encoder card's library (a device, not rebuilt here): three channels per card,
// each keeping its counter, XOR, index-latch, mode and frequency as set. Init gives 0 only for a
// slot that holds the card in modules.conf; its firmware comes from there too.
using System;
using System.Collections.Generic;

namespace pac8093WNet
{
    public static class pac8093W
    {
        private class Channel
        {
            public int counter;
            public int index;
            public int xor;
            public int latchEnable;
            public int latch;
            public short mode;
            public float freq;
        }

        private static Dictionary<int, Channel[]> cards = new Dictionary<int, Channel[]>();

        private static Channel Ch(short slot, short ch)
        {
            Channel[] card;
            return (cards.TryGetValue(slot, out card) && ch >= 0 && ch < card.Length) ? card[ch] : new Channel();
        }

        public static short Init(short slot)
        {
            if (!Platform.Holds(slot, "8093W"))
            {
                return -1;
            }
            if (!cards.ContainsKey(slot))
            {
                cards[slot] = new Channel[] { new Channel(), new Channel(), new Channel() };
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

        public static void SetPreset(short slot, short ch, int value)
        {
            Ch(slot, ch).counter = value;
        }

        public static void ResetEncoder(short slot, short ch)
        {
            Ch(slot, ch).counter = 0;
        }

        public static void SetIndexLatchStatus(short slot, short ch, int enable)
        {
            Ch(slot, ch).latchEnable = enable;
        }

        public static void GetIndexLatchStatus(short slot, short ch, ref int enable, ref int latch)
        {
            enable = Ch(slot, ch).latchEnable;
            latch = Ch(slot, ch).latch;
        }

        public static void SetXor(short slot, short ch, int status)
        {
            Ch(slot, ch).xor = status;
        }

        public static void ReadXor(short slot, short ch, ref int status)
        {
            status = Ch(slot, ch).xor;
        }

        public static void SetChannelMode(short slot, short ch, short mode)
        {
            Ch(slot, ch).mode = mode;
        }

        /// <summary>
        /// The counter here changes only through SetPreset and ResetEncoder, so it reads back the
        /// last value set; on the real card it follows the encoder input.
        /// </summary>
        public static void ReadEncoder(short slot, short ch, ref int value)
        {
            value = Ch(slot, ch).counter;
        }

        public static void ReadIndex(short slot, short ch, ref int value)
        {
            value = Ch(slot, ch).index;
        }

        public static void ReadFreq(short slot, short ch, ref float freq)
        {
            freq = Ch(slot, ch).freq;
        }
    }
}
