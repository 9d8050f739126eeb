/// <summary>
/// What a wheel click does in CameraNavigation.ZoomSteps.
/// </summary>
public enum ZoomMode
{
    AvancarLivre,    // pivo e camera avancam juntos
    AproximarDoPivo  // dolly: a distancia ao pivo diminui
}
