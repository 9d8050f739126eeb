/// <summary>
/// Distance used by CameraNavigation.Pan to turn pixels into meters.
/// </summary>
public enum PanSpeedMode
{
    RaizDaDistancia, // media geometrica entre a distancia e a referencia
    Fixa,            // sempre a distancia de referencia
    Distancia        // a propria distancia do pivo
}
