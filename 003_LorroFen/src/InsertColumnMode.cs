/// <summary>
/// Holds a single static insert mode value shared by all callers.
/// </summary>
public class InsertColumnMode
{
	public static CurveDriveInsertMode InsertMode;
}
