/// <summary>
/// Plain record of ID, Name, Intro, AnimIndex and Transition fields.
/// </summary>
public struct AnimationResTemplate
{
    public int ID;
    public string Name;
    public string Intro;
    public int AnimIndex;
    public int Transition;
}
