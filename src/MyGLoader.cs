/// <summary>
/// The game's FairyGUI loader; GameMgr makes it the loader of every UI created afterwards.
/// </summary>
public class MyGLoader : FairyGUI.GLoader
{
}
