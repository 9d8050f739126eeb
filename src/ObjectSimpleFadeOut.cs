/*
 * Holds a single color that rises at once and falls gradually. ReadData only records the target
 * color in the newColor fields. ProcessColors, called separately and repeatedly, moves the
 * currentColor fields toward that target and calls UpdateColors once when any channel moved. The
 * opening angle still goes through a change-detecting setter that fires UpdateOpeningAngle
 * directly.
 */
using UnityEngine;

public class ObjectSimpleFadeOut : ObjectBase
{
    public int openingAngle = 0;

    public byte newColor1r;
    public byte newColor1g;
    public byte newColor1b;
    public byte currentColor1r;
    public byte currentColor1g;
    public byte currentColor1b;

    public virtual void UpdateColors() {}
    public virtual void UpdateOpeningAngle() {}
    public virtual void UpdateDimmer() {}

    void SetOpeningAngle(int value) {
        if(value != openingAngle) {openingAngle = value; UpdateOpeningAngle();}
    }

    /// <summary>
    /// These setters store the target without calling a hook, so nothing changes on screen until
    /// ProcessColors runs.
    /// </summary>
    void SetColor1r(byte value) {
        if(value != newColor1r) {newColor1r = value;}
    }
    void SetColor1g(byte value) {
        if(value != newColor1g) {newColor1g = value;}
    }
    void SetColor1b(byte value) {
        if(value != newColor1b) {newColor1b = value;}
    }

    public override void ReadData(IxdeviaDataProcessor ixdeviaDataProcessor) {
        ixdeviaDataProcessor.ResetTo(3);
        SetOpeningAngle( ixdeviaDataProcessor.ReadSignedSmallInteger() );
        SetColor1r(ixdeviaDataProcessor.ReadByte());
        SetColor1g(ixdeviaDataProcessor.ReadByte());
        SetColor1b(ixdeviaDataProcessor.ReadByte());
    }

    /// <summary>
    /// Increases are applied in full first, so a channel that just rose equals its target and skips
    /// the decay step below. The byte subtraction is done in int, so the comparisons never wrap.
    /// </summary>
    public void ProcessColors() {
        bool haveToUpdate = false;

        if(newColor1r > currentColor1r)
        {
            currentColor1r = newColor1r;
            haveToUpdate = true;
        }
        if(newColor1g > currentColor1g)
        {
            currentColor1g = newColor1g;
            haveToUpdate = true;
        }
        if(newColor1b > currentColor1b)
        {
            currentColor1b = newColor1b;
            haveToUpdate = true;
        }

        // DECAIMENTO
        if(newColor1r < currentColor1r)
        {
            // Each call lowers a channel by at most 20: current 100 heading to 30 goes 80, 60, 40,
            // then snaps to 30. The -= 20 cannot go below 0, because a gap over 20 means current
            // is above 20.
            if(currentColor1r - newColor1r > 20)
            {
                currentColor1r -= 20;
            }
            else
            {
                currentColor1r = newColor1r;
            }
            haveToUpdate = true;
        }
        if (newColor1g < currentColor1g)
        {
            if (currentColor1g - newColor1g > 20)
            {
                currentColor1g -= 20;
            }
            else
            {
                currentColor1g = newColor1g;
            }
            haveToUpdate = true;
        }
        if (newColor1b < currentColor1b)
        {
            if (currentColor1b - newColor1b > 20)
            {
                currentColor1b -= 20;
            }
            else
            {
                currentColor1b = newColor1b;
            }
            haveToUpdate = true;
        }

        if(haveToUpdate)
        {
            UpdateColors();
        }
    }
}
