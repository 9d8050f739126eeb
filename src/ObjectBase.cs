using UnityEngine;

/// <summary>
/// Base for objects that take no data; ReadData does nothing unless overridden.
/// </summary>
public class ObjectBase //para objetos que nao podem receber dados
{
    public virtual void ReadData(IxdeviaDataProcessor ixdeviaDataProcessor)
    {
    }
}
