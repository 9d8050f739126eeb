using UnityEngine;

/// <summary>
/// One in-flight chunked transfer of a custom fixture mesh (.lkm3) from PC.
/// Chunks may arrive out of order; the mesh is assembled once all have arrived.
/// </summary>
public class MeshTransfer
{
  public int objectId;
  public uint transferId;
  public uint crc;
  public int totalBytes;
  public int packets;
  public byte[][] chunks;
  public int received;
  public Vector3 bmin;
  public Vector3 bmax;
  public bool useCache;

  public MeshTransfer(int packetCount)
  {
    packets=packetCount;
    chunks=new byte[packetCount][];
    received=0;
  }

  /// <summary>
  /// Relies on received being counted once per distinct chunk; duplicates counted twice would mark
  /// it complete early.
  /// </summary>
  public bool Complete { get { return received>=packets; } }

  public byte[] Assemble()
  {
    if (totalBytes<0 || chunks==null || packets<0 || packets>chunks.Length)
      return null;
    long available=0;
    for (int i=0;i<packets;i++)
    {
      if (chunks[i]==null)
        return null;
      available+=chunks[i].Length;
    }
    // Chunks may hold more than totalBytes; the surplus of the last chunk is dropped, but too few
    // bytes returns null.
    if (available<totalBytes)
      return null;
    byte[] blob=new byte[totalBytes];
    int at=0;
    for (int i=0;i<packets;i++)
    {
      if (chunks[i]==null)
        return null;
      // Copies only up to totalBytes, so an oversize final chunk is truncated.
      int take=System.Math.Min(chunks[i].Length,totalBytes-at);
      if (take<=0)
        break;
      System.Buffer.BlockCopy(chunks[i],0,blob,at,take);
      at+=take;
    }
    if (at!=totalBytes)
      return null;
    return blob;
  }
}
