/*
 * Holds six wall location line labels, filled in the constructor and refilled only if the list is
 * found empty; callers fetch one label by enum value or the whole list.
 */
using System.Collections.Generic;

public class WallLocationLine
{
    public List<string> mWallLocationLines = new List<string>();
    public WallLocationLine()
    {

        SetAlignmentItems();

    }

    void SetAlignmentItems()
    {

        for (int i = 0; i < 6; i++)

            mWallLocationLines.Add(string.Empty);

        mWallLocationLines[0] = "Wall Centerline";

        mWallLocationLines[1] = "Core Centerline";

        mWallLocationLines[2] = "Finish Face: Exterior";

        mWallLocationLines[3] = "Finish Face: Interior";

        mWallLocationLines[4] = "Core Face: Exterior";

        mWallLocationLines[5] = "Core Face: Interior";

    }

    public string getOneAlignment(WallLocationLineType i)
    {

        int c = mWallLocationLines.Count;

        if (c < 1) SetAlignmentItems();

        // The enum's integer value indexes the list directly, so any value outside 0 to 5 throws
        // ArgumentOutOfRangeException.
        return mWallLocationLines[(int)i];

    }

    public List<string> getAllAlignment()
    {

        int c = mWallLocationLines.Count;

        if (c < 1) SetAlignmentItems();

        return mWallLocationLines;

    }
}
