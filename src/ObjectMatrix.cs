/*
 * Applies packets for a pixel matrix object. Each packet carries the head values and one block of
 * PIXEL_DATA_SIZE pixels, three bytes each, for the shared data array. Pan, tilt, dimmer and
 * opening angle go through change-detecting setters only from the packet whose block id is 0.
 * Every packet writes its block and then calls UpdateData.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectMatrix : ObjectBase
{
    // new one for 30x10
    public const int PIXEL_DATA_SIZE = 300;

    public int panAngle = 0;
    public int tiltAngle = 0;
    public byte dimmerValue = 255;
    public int openingAngleValue = 0;
    public byte[] data = new byte[0];

    public virtual void UpdateData(int line) {}
    public virtual void UpdatePanAngle() {}
    public virtual void UpdateTiltAngle() {}
    public virtual void UpdateDimmer() {}
    public virtual void UpdateOpeningAngle() {}
    public virtual void AddMappedPixels(List<XY> xyList) {}

    void SetPanAngle(int value) {
        if(value != panAngle) {panAngle = value; UpdatePanAngle();}
    }
    void SetTiltAngle(int value) {
        if(value != tiltAngle) {tiltAngle = value; UpdateTiltAngle();}
    }
    void SetDimmer(byte value) {
        if(value != dimmerValue) {dimmerValue = value; UpdateDimmer();}
    }
    void SetOpeningAngle(int value) {
        if(value != openingAngleValue) {openingAngleValue = value; UpdateOpeningAngle();}
    }

    /// <summary>
    /// These locals shadow the fields of the same names. They are read from every packet so the
    /// reader gets past them to the block id and pixel bytes, but they are applied only when id is
    /// 0.
    /// </summary>
    public override void ReadData(IxdeviaDataProcessor ixdeviaDataProcessor)
    {
        ixdeviaDataProcessor.ResetTo(3);
        int panAngle = ixdeviaDataProcessor.ReadSignedSmallInteger(); 
        int tiltAngle = ixdeviaDataProcessor.ReadSignedSmallInteger();
        byte dimmerValue = ixdeviaDataProcessor.ReadByte();

        int openingAngleValue = ixdeviaDataProcessor.ReadSignedSmallInteger();
        int id = ixdeviaDataProcessor.ReadSignedSmallInteger();
        if (id == 0)
        {
            SetPanAngle(panAngle);
            SetTiltAngle(tiltAngle);
            SetDimmer(dimmerValue);
            SetOpeningAngle(openingAngleValue);
        }

        // Here id becomes a pixel offset: for block 2, id = 600, start = 1800 and limit = 2700.
        // Bytes past data.Length are not read at all, so with the default empty array nothing is
        // copied. UpdateData receives the pixel offset (600), not the block number.
        id = (id * PIXEL_DATA_SIZE);
        int start = (id * 3);
        int limit = ((id + PIXEL_DATA_SIZE) * 3);
        for (int i = start; i < limit; i++)
        { 
            if (i < data.Length)
            {
                data[i] = ixdeviaDataProcessor.ReadByte();
            }
        }
        UpdateData(id);
    }
}
