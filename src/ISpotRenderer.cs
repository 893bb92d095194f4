using UnityEngine;

/// <summary>
/// What a Spot asks of the renderer on its object (SpotRendererFirst, SpotRendererSpace, SpotRendererSport).
/// </summary>
public interface ISpotRenderer {
    void Init();
    void ResetSpot();
    void ResetColor();
    float Size();
    void SetText(string text);
    void Flash(Color color);
    void MegaFlash(BigInteger reward);
    void HoldStart();
    void HoldEnd();
    void HoldUnlock();
    void Touch();
    void Render();
}
