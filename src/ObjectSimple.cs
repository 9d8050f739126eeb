/*
 * Handles a single-color object. ReadData takes an opening angle and one r, g, b color from the
 * processor after ResetTo(3). Each change-detecting setter calls its virtual Update hook only when
 * the value differs. UpdateDimmer is declared for subclasses but is never called here.
 */
using UnityEngine;

public class ObjectSimple : ObjectBase // for p1s with no movement and 1 color
{
    public int openingAngle = 0;

    public byte color1r;
    public byte color1b;
    public byte color1g;

    public virtual void UpdateColor1b() {}
    public virtual void UpdateColor1g() {}
    public virtual void UpdateColor1r() {}
    public virtual void UpdateOpeningAngle() {}
    public virtual void UpdateDimmer() {}

    void SetOpeningAngle(int value) {
        if(value != openingAngle) {openingAngle = value; UpdateOpeningAngle();}
    }

    void SetColor1r(byte value) {
        if(value != color1r) {color1r = value; UpdateColor1r();}
    }
    void SetColor1g(byte value) {
        if(value != color1g) {color1g = value; UpdateColor1g();}
    }
    void SetColor1b(byte value) {
        if(value != color1b) {color1b = value; UpdateColor1b();}
    }

    public override void ReadData(IxdeviaDataProcessor ixdeviaDataProcessor) {
        ixdeviaDataProcessor.ResetTo(3);
        // Read order is the layout: opening angle, then red, green, blue, the same leading fields
        // ObjectComplex reads.
        SetOpeningAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetColor1r(ixdeviaDataProcessor.ReadByte());
        SetColor1g(ixdeviaDataProcessor.ReadByte());
        SetColor1b(ixdeviaDataProcessor.ReadByte());
    }
}
