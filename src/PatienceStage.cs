/// <summary>
/// Customer mood by patience; OrderFrameController shows the m_Emotions entry whose index equals
/// the value.
/// </summary>
public enum PatienceStage
{
    Angry,
    Upset,
    Normal,
    Happy,
}
