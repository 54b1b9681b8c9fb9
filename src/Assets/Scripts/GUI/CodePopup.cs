/// <summary>
/// Swaps the popup background by message type: Problem and AlreadyUsed each select their own sprite
/// name, and any other value leaves the sprite unchanged. OnDestroy only defers to the base class.
/// </summary>
public class CodePopup : FadingPopup
{
  private const string PROBLEM_TEXTURE = "Settings_code2_popup_bgtext";
  private const string ALREADY_USED_TEXTURE = "Settings_code_popup_bgtext";

  public void SetMessageType(CodeMessageType codeMessageType)
  {
    switch (codeMessageType)
    {
      case CodeMessageType.Problem:
        _sprite.SetSprite(PROBLEM_TEXTURE);
        break;
      case CodeMessageType.AlreadyUsed:
        _sprite.SetSprite(ALREADY_USED_TEXTURE);
        break;
    }
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
  }

  public enum CodeMessageType
  {
    Problem,
    AlreadyUsed
  }
}
