/*
 * Mirrors the state of a multi-parameter light object from a data packet. ReadData pulls fields
 * from the processor in a fixed order and hands each one to a private setter. Each setter stores
 * the value and calls its matching virtual Update hook only when the value differs from the stored
 * one. Subclasses override the empty hooks to react to single changes, so a packet that repeats
 * the previous state triggers no hook. The goboFactor table is protected data for subclasses.
 */
using UnityEngine;

public class ObjectComplex : ObjectBase
{
    /// <summary>
    /// Ints start at 0 and bytes default to 0, so a first packet that carries 0 for a field leaves
    /// it unchanged and fires no hook for it.
    /// </summary>
    public int openingAngle = 0;
    public int panAngle = 0;
    public int tiltAngle = 0;

    public byte color1r;
    public byte color1b;
    public byte color1g;
    public byte color2r;
    public byte color2b;
    public byte color2g;

    public int goboId = 0;
    public int goboRotateAngle = 0;

    public byte prismaFaceCount;
    public int prismaRotateAngle = 0;

    public byte wash;

    public virtual void UpdateWash() {}
    public virtual void UpdatePrismaRotateAngle() {}
    public virtual void UpdatePrismaFaceCount() {}
    public virtual void UpdateGoboRotateAngle() {}
    public virtual void UpdateGoboId() {}
    public virtual void UpdateTiltAngle() {}
    public virtual void UpdatePanAngle() {}
    public virtual void UpdateColor2g() {}
    public virtual void UpdateColor2b() {}
    public virtual void UpdateColor2r() {}
    public virtual void UpdateColor1b() {}
    public virtual void UpdateColor1g() {}
    public virtual void UpdateColor1r() {}
    public virtual void UpdateOpeningAngle() {}

    /// <summary>
    /// Every setter below follows this pattern. The field is assigned before the hook, so an
    /// override reads the new value from the field. For example, with openingAngle at 45, an
    /// incoming 45 skips UpdateOpeningAngle, while an incoming 30 stores 30 and then calls it.
    /// </summary>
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
    void SetColor2r(byte value) {
        if(value != color2r) {color2r = value; UpdateColor2r();}
    }
    void SetColor2b(byte value) {
        if(value != color2b) {color2b = value; UpdateColor2b();}
    }
    void SetColor2g(byte value) {
        if(value != color2g) {color2g = value; UpdateColor2g();}
    }
    void SetPanAngle(int value) {
        if(value != panAngle) {panAngle = value; UpdatePanAngle();}
    }
    void SetTiltAngle(int value) {
        if(value != tiltAngle) {tiltAngle = value; UpdateTiltAngle();}
    }
    void SetGoboId(int value) {
        if(value != goboId) {goboId = value; UpdateGoboId();}
    }
    void SetGoboRotateAngle(int value) {
        if(value != goboRotateAngle) {goboRotateAngle = value; UpdateGoboRotateAngle();}
    }
    void SetPrismaFaceCount(byte value) {
        if(value != prismaFaceCount) {prismaFaceCount = value; UpdatePrismaFaceCount();}
    }
    void SetPrismaRotateAngle(int value) {
        if(value != prismaRotateAngle) {prismaRotateAngle = value; UpdatePrismaRotateAngle();}
    }
    void SetWash(byte value) {
        if(value != wash) {wash = value; UpdateWash();}
    }

    /// <summary>
    /// The call order here is the packet layout: after ResetTo(3) come an opening angle, color 1 as
    /// r, g, b, color 2 as r, g, b, then pan, tilt, gobo id, gobo rotation, prism face count, prism
    /// rotation and wash. Colors are read r, g, b even though the fields are declared r, b, g, and
    /// reordering these calls would shift every later field.
    /// </summary>
    public override void ReadData(IxdeviaDataProcessor ixdeviaDataProcessor) {
        ixdeviaDataProcessor.ResetTo(3);
        SetOpeningAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetColor1r(ixdeviaDataProcessor.ReadByte());
        SetColor1g(ixdeviaDataProcessor.ReadByte());
        SetColor1b(ixdeviaDataProcessor.ReadByte());
        SetColor2r(ixdeviaDataProcessor.ReadByte());
        SetColor2g(ixdeviaDataProcessor.ReadByte());
        SetColor2b(ixdeviaDataProcessor.ReadByte());
        SetPanAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetTiltAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        // Gobo id is the only small integer read as unsigned; the other small integers are read
        // signed.
        SetGoboId( ixdeviaDataProcessor.ReadUnsignedSmallInteger() );
        SetGoboRotateAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetPrismaFaceCount(ixdeviaDataProcessor.ReadByte());
        SetPrismaRotateAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetWash(ixdeviaDataProcessor.ReadByte());
    }

    protected float[] goboFactor = {0.9f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.15f, 0.6f, 0.8f, 0.7f, 0.6f, 0.8f, 0.9f, 0.7f, 0.6f, 0.8f, 0.7f, 0.8f, 0.7f, 0.8f, 0.6f, 0.7f, 0.8f, 0.7f, 0.7f, 0.6f, 0.8f, 0.8f, 0.7f, 0.6f, 0.7f, 0.4f, 0.7f, 0.6f, 0.8f, 0.8f, 0.7f, 0.6f, 0.7f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.7f, 0.6f, 0.5f, 0.4f, 0.6f, 0.5f, 0.4f, 0.3f, 0.6f, 0.8f, 0.7f, 0.6f, 0.8f, 0.9f, 0.7f, 0.6f, 0.8f, 0.7f, 0.8f, 0.7f, 0.8f, 0.6f, 0.7f, 0.8f, 0.7f, 0.7f, 0.6f, 0.8f, 0.8f, 0.7f, 0.6f, 0.7f, 0.4f, 0.7f, 0.6f, 0.8f, 0.8f, 0.7f, 0.6f, 0.7f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f};
}
