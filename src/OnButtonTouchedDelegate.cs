/// <summary>
/// ボタンに触れた時
/// </summary>
public delegate void OnButtonTouchedDelegate(EX2D_Button button);
