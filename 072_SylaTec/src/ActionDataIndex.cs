/*
 * Pairs an ActionData with an integer index in one mutable holder.
 */
namespace SylaTec
{
  using PriviZo.ActionComponent;

  public class ActionDataIndex
  {
    public ActionData Data;

    public int Index;
  }
}
