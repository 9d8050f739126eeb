/*
 * Swaps the mesh shown for one fixture in place. It shows a bounds-sized box, a mesh decoded from
 * an LKM3 blob, or a mesh passed in with its colors. Each path goes through ReplaceMesh and then
 * ApplySubMeshColors, which reads the new mesh's submesh count. m_subMeshColors stays parallel to
 * submesh order. crc and hasMesh change only when a real mesh is installed, and a placeholder
 * resets hasMesh.
 */
using System;
using UnityEngine;

/// <summary>
/// Fixture object whose body is a mesh instead of the built-in primitives.
/// The prefab only needs MeshFilter + MeshRenderer.
///
/// Until the exact mesh arrives the object is shown with a bounds-sized
/// placeholder cube (ShowPlaceholder), then the real mesh is swapped in
/// (BuildFromLKM3) without recreating the object.
/// </summary>
public class FixtureMesh : ObjectBase
{
  public GameObject prefab;
  public uint crc=0;
  public bool hasMesh=false;

  MeshFilter m_filter;
  MeshRenderer m_renderer;
  Vector3 m_boundsMin;
  Vector3 m_boundsMax;

  public FixtureMesh(GameObject clone)
  {
    prefab=clone;
    // Either lookup may find nothing, which is why later methods check m_filter and m_renderer
    // before use.
    m_filter=clone.GetComponentInChildren<MeshFilter>();
    m_renderer=clone.GetComponentInChildren<MeshRenderer>();
  }

  // Stand-in body built from the fixture model's bounds; replaced by
  // BuildFromLKM3 once the mesh is in.
  public void ShowPlaceholder(Vector3 bmin, Vector3 bmax)
  {
    m_boundsMin=bmin;
    m_boundsMax=bmax;
    hasMesh=false;

    // Example: bounds (0,0,0) to (2,4,6) give size (2,4,6) and center (1,2,3), which becomes
    // (-1,2,3) after mirroring.
    Vector3 size=bmax-bmin;
    Vector3 center=(bmin+bmax)*0.5f;
    // the real meshes are mirrored to Unity space as well
    center.x=-center.x;

    if (m_filter!=null)
    {
      Mesh box=new Mesh();
      box.name="IxdeviaMeshPlaceholder";
      Vector3 h=size*0.5f;
      Vector3[] v=new Vector3[8];
      v[0]=center+new Vector3(-h.x,-h.y,-h.z);
      v[1]=center+new Vector3( h.x,-h.y,-h.z);
      v[2]=center+new Vector3( h.x, h.y,-h.z);
      v[3]=center+new Vector3(-h.x, h.y,-h.z);
      v[4]=center+new Vector3(-h.x,-h.y, h.z);
      v[5]=center+new Vector3( h.x,-h.y, h.z);
      v[6]=center+new Vector3( h.x, h.y, h.z);
      v[7]=center+new Vector3(-h.x, h.y, h.z);
      // Twelve triangles, two per face, over the eight corners.
      int[] t=new int[]{0,2,1,0,3,2, 4,5,6,4,6,7, 0,1,5,0,5,4, 3,7,6,3,6,2, 0,4,7,0,7,3, 1,2,6,1,6,5};
      box.vertices=v;
      box.triangles=t;
      box.RecalculateNormals();
      box.RecalculateBounds();
      // ReplaceMesh destroys a previous placeholder, so repeated calls do not pile up box meshes.
      ReplaceMesh(box);
    }
  }

  // Build the final mesh from a raw .lkm3 blob:
  // magic "LKM3", u16 version, u16 flags, u32 vertexCount, u32 indexCount,
  // u32 reserved, 6 x f32 bounds, payload; Z-up, mirrored to Unity.
  // Returns false if the blob fails validation.
  public bool BuildFromLKM3(byte[] blob, uint expectedCrc)
  {
    if (blob==null || blob.Length<48)
      return false;
    if (blob[0]!=(byte)'L' || blob[1]!=(byte)'K' || blob[2]!=(byte)'M' || blob[3]!=(byte)'3')
      return false;
    // The checksum covers the whole blob, so a bad blob is rejected before any field is read.
    if (Crc32(blob)!=expectedCrc)
      return false;

    // Reading starts after the magic, and each Read helper advances p by its width.
    int p=4;
    ushort version=ReadU16(blob,ref p);
    if (version>2)
      return false;
    ushort flags=ReadU16(blob,ref p);
    // Flag bit 0 selects 32-bit indices; bit 1 adds a palette and per-triangle colors, but only
    // from version 2.
    bool isU32=(flags & 1)!=0;
    bool hasColors=version>=2 && (flags & 2)!=0;
    uint vCount=ReadU32(blob,ref p);
    uint iCount=ReadU32(blob,ref p);
    ReadU32(blob,ref p); // reserved
    // C# evaluates arguments left to right, so the three reads land in x, y, z order.
    Vector3 bmin=new Vector3(ReadF32(blob,ref p),ReadF32(blob,ref p),ReadF32(blob,ref p));
    Vector3 bmax=new Vector3(ReadF32(blob,ref p),ReadF32(blob,ref p),ReadF32(blob,ref p));

    Color32[] packedColors=null;
    if (hasColors)
    {
      if (blob.Length-p<2)
        return false;
      // The palette is capped at 256 because each triangle's color is one byte.
      int colorCount=ReadU16(blob,ref p);
      if (colorCount==0 || colorCount>256 || blob.Length-p<colorCount*3)
        return false;
      packedColors=new Color32[colorCount];
      for (int i=0;i<colorCount;i++)
      {
        packedColors[i]=new Color32(blob[p],blob[p+1],blob[p+2],255);
        p+=3;
      }
    }

    // Each vertex is three u16 values (6 bytes), each triangle 6 or 12 bytes of indices, plus one
    // color byte per triangle: 8 vertices and 12 triangles with 16-bit indices and colors need
    // 48+72+12=132 bytes.
    ulong vertexBytes=(ulong)vCount*6;
    long payloadBytes=(long)vertexBytes+(long)iCount*(isU32?12:6)+(hasColors?(long)iCount:0L);
    if (blob.Length-p<payloadBytes)
      return false;

    // sanity limits: 4M verts / 8M tris covers any sane fixture model
    if (vCount>4000000u || iCount>8000000u)
      return false;

    Vector3 ext=bmax-bmin;
    Vector3[] verts=new Vector3[vCount];
    int vertex=0;
    while(vertex<vCount)
    {
      // Coordinates are dequantized from 0..65535 across the bounds: with bmin.x -1 and width 2,
      // raw 32768 gives about 0.
      float lx=bmin.x+(ReadU16(blob,ref p)/65535.0f)*ext.x;
      float ly=bmin.y+(ReadU16(blob,ref p)/65535.0f)*ext.y;
      float lz=bmin.z+(ReadU16(blob,ref p)/65535.0f)*ext.z;
      verts[vertex]=new Vector3(-lx,ly,lz);
      vertex++;
    }
    // iCount counts triangles, not indices, so three slots per triangle.
    int[] tris=new int[iCount*3];
    int index=0;
    while(index<iCount)
    {
      int a,b,c;
      if (isU32)
      {
        a=(int)ReadU32(blob,ref p);
        b=(int)ReadU32(blob,ref p);
        c=(int)ReadU32(blob,ref p);
      }
      else
      {
        a=ReadU16(blob,ref p);
        b=ReadU16(blob,ref p);
        c=ReadU16(blob,ref p);
      }
      // This failure returns before any mesh is created, so the shown mesh stays as it was.
      if (a>=vCount || b>=vCount || c>=vCount)
        return false;
      // mirroring flips handedness: reverse winding so faces point outward
      tris[index*3+0]=a;
      tris[index*3+1]=c;
      tris[index*3+2]=b;
      index++;
    }

    Mesh mesh=new Mesh();
    mesh.name="IxdeviaMesh_"+expectedCrc.ToString("X8");
    if (vCount>65535)
      mesh.indexFormat=UnityEngine.Rendering.IndexFormat.UInt32;
    mesh.vertices=verts;
    if (hasColors)
    {
      // The color bytes follow the index data, one per triangle.
      byte[] colorIndices=new byte[iCount];
      Buffer.BlockCopy(blob,p,colorIndices,0,(int)iCount);
      int[] triangleCounts=new int[packedColors.Length];
      for (int tri=0;tri<iCount;tri++)
      {
        // A color byte past the palette falls back to entry 0.
        int colorId=colorIndices[tri]<packedColors.Length?colorIndices[tri]:0;
        triangleCounts[colorId]++;
      }
      // Only used colors become submeshes, in ascending palette order: colors 2,0,2 over a 3-entry
      // palette give counts [1,0,2], submesh 0 with one triangle of color 0 and submesh 1 with two
      // of color 2.
      System.Collections.Generic.List<int> usedColors=new System.Collections.Generic.List<int>();
      for (int colorId=0;colorId<packedColors.Length;colorId++)
        if (triangleCounts[colorId]>0)
          usedColors.Add(colorId);
      mesh.subMeshCount=usedColors.Count;
      m_subMeshColors=new Color32[usedColors.Count];
      for (int subMesh=0;subMesh<usedColors.Count;subMesh++)
      {
        int colorId=usedColors[subMesh];
        int[] subTriangles=new int[triangleCounts[colorId]*3];
        int write=0;
        for (int tri=0;tri<iCount;tri++)
        {
          int triColor=colorIndices[tri]<packedColors.Length?colorIndices[tri]:0;
          if (triColor!=colorId)
            continue;
          subTriangles[write++]=tris[tri*3+0];
          subTriangles[write++]=tris[tri*3+1];
          subTriangles[write++]=tris[tri*3+2];
        }
        mesh.SetTriangles(subTriangles,subMesh);
        m_subMeshColors[subMesh]=packedColors[colorId];
      }
    }
    else
    {
      // Without colors, clearing m_subMeshColors makes ApplySubMeshColors stop after fixing the
      // material count.
      mesh.subMeshCount=1;
      mesh.triangles=tris;
      m_subMeshColors=null;
    }
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();

    ReplaceMesh(mesh);
    ApplySubMeshColors();
    // These are set only after success, so a rejected blob leaves crc and hasMesh untouched.
    crc=expectedCrc;
    hasMesh=true;
    return true;
  }

  // One MaterialPropertyBlock per submesh overrides _Color without cloning materials.
  void ApplySubMeshColors()
  {
    if (m_renderer==null)
      return;
    Mesh mesh=CurrentMesh;
    // At least one slot, even with no mesh.
    int subMeshCount=mesh!=null?Mathf.Max(1,mesh.subMeshCount):1;
    Material material=m_renderer.sharedMaterials!=null && m_renderer.sharedMaterials.Length>0?m_renderer.sharedMaterials[0]:m_renderer.sharedMaterial;
    if (material==null)
      return;
    // Every submesh reuses the first material, so colors come from property blocks rather than
    // extra materials.
    if (m_renderer.sharedMaterials.Length!=subMeshCount)
    {
      Material[] materials=new Material[subMeshCount];
      for (int i=0;i<subMeshCount;i++)
        materials[i]=material;
      m_renderer.sharedMaterials=materials;
    }
    if (m_subMeshColors==null)
      return;
    MaterialPropertyBlock block=new MaterialPropertyBlock();
    for (int i=0;i<subMeshCount && i<m_subMeshColors.Length;i++)
    {
      block.Clear();
      // Reading the block first keeps other per-submesh overrides while _Color is replaced.
      m_renderer.GetPropertyBlock(block,i);
      block.SetColor("_Color",m_subMeshColors[i]);
      m_renderer.SetPropertyBlock(block,i);
    }
  }

  Color32[] m_subMeshColors;
  public Color32[] SubMeshColors { get { return m_subMeshColors; } }

  public void SetSubMeshColors(Color32[] colors)
  {
    // Entries are matched to submeshes by index, and entries past the submesh count are ignored.
    m_subMeshColors=colors;
    ApplySubMeshColors();
  }

  public void UseSharedMesh(Mesh mesh,uint meshCrc,Color32[] colors)
  {
    // Passing false leaves the previous mesh alive.
    ReplaceMesh(mesh,false);
    m_subMeshColors=colors;
    ApplySubMeshColors();
    crc=meshCrc;
    hasMesh=true;
  }

  public Mesh CurrentMesh
  {
    get { return m_filter!=null?m_filter.sharedMesh:null; }
  }

  // only placeholder meshes are destroyed; shared meshes are kept
  void ReplaceMesh(Mesh mesh,bool destroyOld=true)
  {
    if (m_filter==null)
      return;
    Mesh old=m_filter.sharedMesh;
    m_filter.sharedMesh=mesh;
    if (destroyOld && old!=null && old.name=="IxdeviaMeshPlaceholder")
      UnityEngine.Object.Destroy(old);
  }

  static ushort ReadU16(byte[] b,ref int p)
  {
    // Little-endian: bytes 0x34, 0x12 give 0x1234.
    ushort v=(ushort)(b[p]|(b[p+1]<<8));
    p+=2;
    return v;
  }

  static uint ReadU32(byte[] b,ref int p)
  {
    // A top byte of 0x80 or more makes the int negative, and the uint cast restores the bit
    // pattern, for example 0xFF000000.
    int v=b[p]|(b[p+1]<<8)|(b[p+2]<<16)|(b[p+3]<<24);
    p+=4;
    return (uint)v;
  }

  static float ReadF32(byte[] b,ref int p)
  {
    float v=BitConverter.ToSingle(b,p);
    p+=4;
    return v;
  }

  // CRC-32/ISO-HDLC
  public static uint Crc32(byte[] data)
  {
    // Start from all ones, shift right one bit at a time, and invert at the end.
    uint crc=0xFFFFFFFFu;
    for (int i=0;i<data.Length;i++)
    {
      crc^=data[i];
      for (int k=0;k<8;k++)
        crc=(crc&1)!=0 ? (crc>>1)^0xEDB88320u : crc>>1;
    }
    return ~crc;
  }
}
