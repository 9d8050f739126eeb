/*
 * Reads little-endian fields in order from one packet through a shared cursor. Each read checks
 * bounds first. A short read sets Truncated, moves the cursor to the end and returns zero or an
 * empty string, so later reads fail too and callers only check Truncated once after parsing.
 */
using UnityEngine;
using System.Text;

public class IxdeviaDataProcessor
{
    private int counter;

    public byte[] array = new byte[0];

    // True quando o pacote acabou antes do esperado (payload menor que o tipo indica).
    public bool Truncated;

    public void SetPacket(byte[] packet)
    {
        array = packet ?? new byte[0];
        counter = 0;
        Truncated = false;
    }

    public void ResetTo(int c)
    {
        counter = c;
    }

    public int Position { get { return counter; } }
    public int Length { get { return array.Length; } }
    public int Remaining { get { return array.Length - counter; } }

    /// <summary>
    /// Example: with 3 bytes left, Ensure(4) fails, the cursor jumps to Length, and Truncated stays
    /// set until the next SetPacket.
    /// </summary>
    private bool Ensure(int n)
    {
        if (counter + n > array.Length)
        {
            Truncated = true;
            counter = array.Length;
            return false;
        }
        return true;
    }

    public byte ReadByte()
    {
        if (!Ensure(1)) return 0;
        return array[counter++];
    }

    public int ReadUnsignedSmallInteger()
    {
        if (!Ensure(2)) return 0;
        int r = array[counter] | (array[counter + 1] << 8);
        counter += 2;
        return r;
    }

    public int ReadSignedSmallInteger()
    {
        if (!Ensure(2)) return 0;
        // Casting to short sign-extends, so the bytes FF FF give -1 instead of 65535.
        short r = (short)(array[counter] | (array[counter + 1] << 8));
        counter += 2;
        return r;
    }

    public int ReadUnsignedInteger()
    {
        if (!Ensure(4)) return 0;
        int r = array[counter] | (array[counter + 1] << 8) | (array[counter + 2] << 16) | (array[counter + 3] << 24);
        counter += 4;
        return r;
    }

    public int ReadSignedInteger()
    {
        if (!Ensure(4)) return 0;
        int r = array[counter] | (array[counter + 1] << 8) | (array[counter + 2] << 16) | (array[counter + 3] << 24);
        counter += 4;
        return r;
    }

    /// <summary>
    /// Always consumes the full fixed width, even when a zero byte ends the text earlier; each byte
    /// maps to one character under ISO-8859-1.
    /// </summary>
    public string ReadString(int count)
    {
        if (!Ensure(count)) return "";
        int length = 0;
        while (length < count && array[counter + length] != 0)
            length++;
        string r = Encoding.GetEncoding("ISO-8859-1").GetString(array, counter, length);
        counter += count;
        return r;
    }
}
