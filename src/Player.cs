/// <summary>
/// A joined player: the pad they use and the lobby slot they joined in.
/// </summary>
public class Player
{
  public int controllerNum;
  public int slot;

  public Player(int controllerNum, int slot)
  {
    this.controllerNum = controllerNum;
    this.slot = slot;
  }
}
