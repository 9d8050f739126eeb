using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of qtX × qtY pixels shown on a texture of its screen, one texel a cell, row 0 at the top.
/// The fixture's pixel k is the k-th colour of data from its first pixel; it lights cell
/// (k mod qtX, k div qtX), or the k-th mapped cell once a mapping came. The other pixel fixtures
/// derive from this one.
/// </summary>
public class FixturePanel : ObjectMatrix
{
  protected int qtX;
  protected Transform screen;
  int qtY;
  bool pixel;
  int firstPixel;
  int qtPixels;

  Texture2D texture;
  // Mapeamentos somam, pacote apos pacote, ate o proximo refresh (que recria o objeto).
  List<XY> mappedPixels = new List<XY>();

  public FixturePanel(GameObject prefab, VisualizerGlobals vg, int qtX, int qtY, bool pixel, bool options, bool ledwall)
    : this(prefab.transform.Find("Screen"), vg.emiterMaterialArray, qtX, qtY, pixel, 0, qtX*qtY)
  {
  }

  /// <summary>
  /// materials null keeps the screen's own material. data holds every pixel up to the last one
  /// of this fixture, since ObjectMatrix skips the bytes past its end.
  /// </summary>
  protected FixturePanel(Transform screen, Material[] materials, int qtX, int qtY, bool pixel, int firstPixel, int qtPixels)
  {
    this.screen=screen;
    this.qtX=qtX;
    this.qtY=qtY;
    this.pixel=pixel;
    this.firstPixel=firstPixel;
    this.qtPixels=qtPixels;
    data=new byte[(firstPixel+qtPixels)*3];

    MeshRenderer screenRenderer=screen.GetComponent<MeshRenderer>();
    if (materials!=null)
      screenRenderer.materials=materials;
    texture=new Texture2D(Mathf.Max(1, qtX), Mathf.Max(1, qtY));
    texture.filterMode=FilterMode.Point;
    screenRenderer.material.mainTexture=texture;

    // Comeca apagado.
    UpdateDimmer();
  }

  Color32 PixelColor(int k)
  {
    int i=(firstPixel+k)*3;
    return new Color32((byte)(data[i]*dimmerValue/255), (byte)(data[i+1]*dimmerValue/255), (byte)(data[i+2]*dimmerValue/255), 255);
  }

  /// <summary>
  /// A cell outside the grid is skipped.
  /// </summary>
  protected void SetCell(int x, int y, Color32 color)
  {
    if (x<0 || y<0 || x>=qtX || y>=qtY)
      return;
    texture.SetPixel(x, qtY-1-y, color);
  }

  protected virtual void ShowPixel(int k, Color32 color)
  {
    if (mappedPixels.Count==0)
      SetCell(k%qtX, k/qtX, color);
    else if (k<mappedPixels.Count)
      SetCell(mappedPixels[k].x, mappedPixels[k].y, color);
  }

  void ShowAll()
  {
    if (!pixel)
    {
      // Sem pixel o painel inteiro mostra a cor do primeiro pixel.
      Color32 color=PixelColor(0);
      for (int y=0;y<qtY;y++)
        for (int x=0;x<qtX;x++)
          SetCell(x, y, color);
    }
    else
    {
      // Celulas que nenhum pixel acende ficam apagadas.
      for (int y=0;y<qtY;y++)
        for (int x=0;x<qtX;x++)
          SetCell(x, y, new Color32(0, 0, 0, 255));
      for (int k=0;k<qtPixels;k++)
        ShowPixel(k, PixelColor(k));
    }
    texture.Apply();
  }

  /// <summary>
  /// line is the first pixel of the block that arrived; only this fixture's pixels inside the
  /// block are redrawn.
  /// </summary>
  public override void UpdateData(int line)
  {
    if (!pixel)
    {
      if (firstPixel>=line && firstPixel<line+PIXEL_DATA_SIZE)
        ShowAll();
      return;
    }
    int from=Mathf.Max(0, line-firstPixel);
    int to=Mathf.Min(qtPixels, line+PIXEL_DATA_SIZE-firstPixel);
    for (int k=from;k<to;k++)
      ShowPixel(k, PixelColor(k));
    texture.Apply();
  }

  public override void UpdateDimmer()
  {
    ShowAll();
  }

  public override void AddMappedPixels(List<XY> xyList)
  {
    mappedPixels.AddRange(xyList);
    ShowAll();
  }
}
