using System;

namespace LANNOTRA
{
    public static class Modbus
    {
        //====================================================================
        //  Name: CalculateCrc()
        //  Function: CRC-16 (polynomial 0xA001, start 0xFFFF) of a RTU frame
        //  Input: data, count: number of bytes to take
        //  Return: the two CRC bytes, low byte first as the frame carries them
        //====================================================================
        public static byte[] CalculateCrc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        //====================================================================
        //  Name: CalculateLrc()
        //  Function: LRC of a ASCII frame, the two's complement of the byte sum
        //====================================================================
        public static byte CalculateLrc(byte[] data)
        {
            byte sum = 0;
            foreach (byte b in data)
            {
                sum += b;
            }
            return (byte)(-sum);
        }

        //====================================================================
        //  Name: ModbusASCIIToByte()
        //  Function: hex text of a ASCII frame to its bytes, "0103" -> 01 03
        //====================================================================
        public static byte[] ModbusASCIIToByte(string hexText)
        {
            byte[] data = new byte[hexText.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hexText.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }
}
