// STAND-IN for the controller's platform library (a device, not rebuilt here): platform ID,
// slot count, slot selection and the parallel-bus cards' DI/DO, simulated from modules.conf.
// The selected slot is written to the file slot.sel in the working directory, where the
// serial modules' stand-in (modsim.py) reads it.
using System;
using System.Collections.Generic;
using System.IO;

public static class Platforms
{
    public const short enmWinNT = 1;
    public const short enmWinCE = 2;
    public const short enmWinCE5 = 3;
}

public static class Platform
{
    private static Dictionary<int, uint> outputs = new Dictionary<int, uint>();

    // the fields of the slot's line in modules.conf, or null for an empty slot
    internal static string[] Card(int slot)
    {
        string conf = Path.Combine(Path.GetDirectoryName(typeof(Platform).Assembly.Location), "modules.conf");
        foreach (string line in File.ReadAllLines(conf))
        {
            string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (f.Length >= 4 && f[0] == "slot" && Convert.ToInt32(f[1]) == slot)
            {
                return f;
            }
        }
        return null;
    }

    // whether the slot holds the card with this ID
    internal static bool Holds(int slot, string id)
    {
        string[] card = Card(slot);
        return card != null && card[2] == id;
    }

    // the firmware of the card in the slot, from its line in modules.conf
    internal static int Firmware(int slot)
    {
        string[] card = Card(slot);
        return (card != null && card.Length > 4) ? Convert.ToInt32(card[4], 16) : 0;
    }

    private static uint Mask(int channels)
    {
        return channels >= 32 ? 0xFFFFFFFF : (1u << channels) - 1;
    }

    public static int GetPlatForm()
    {
        return Platforms.enmWinNT;
    }

    public static int GetSlotCount()
    {
        return 8;
    }

    // selects the slot; the plug-and-play ID of a parallel-bus card there, else ""
    public static string ChangeToSlot(byte slot)
    {
        // the bus settles: bytes already sent reach the slot selected before
        System.Threading.Thread.Sleep(30);
        File.WriteAllText("slot.sel", slot.ToString());
        string[] card = Card(slot);
        return (card != null && card[2].StartsWith("80")) ? card[2] : "";
    }

    public static uint FloatToHex(float value)
    {
        return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
    }

    public static void i8KWriteDO(int slot, int doCh, uint value)
    {
        outputs[slot] = value & Mask(doCh);
    }

    public static uint i8KReadDO(int slot)
    {
        uint value;
        return outputs.TryGetValue(slot, out value) ? value : 0;
    }

    public static uint i8KDI(int slot, int diCh)
    {
        string[] card = Card(slot);
        return card == null ? 0 : Convert.ToUInt32(card[3], 16) & Mask(diCh);
    }
}
