/// <summary>
/// ボタンが押された時
/// </summary>
public delegate void OnButtonPressedDelegate(EX2D_Button button);
