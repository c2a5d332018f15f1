/*
 * Declares the cursor values shared with the operating system cursor: two delegate shapes for
 * fetching and releasing a cursor image, the Win32 standard cursor IDs, and a sequential list of
 * browser cursor kinds. HCursor values are cast to int before use, as SymeVanUIRawImage does when
 * it passes IDC_ARROW to HsCursor.HardCursor.SetCursor on pointer exit.
 */
using System;

namespace HsCursor
{
    /// <summary>
    /// Looks up a cursor image by ID and returns a pointer to it, with its width and height in the
    /// out parameters.
    /// </summary>
    delegate IntPtr GetHardCursor_Delegate(int cursorID, out int width, out int height);
    delegate void Release_Delegate();

    /// <summary>
    /// These are the Win32 predefined cursor IDs, the IDC_ constants accepted by LoadCursor, so the
    /// numbers must stay exactly as written.
    /// </summary>
    enum HCursor
    {
        IDC_ARROW = 32512,
        IDC_IBEAM = 32513,
        IDC_WAIT = 32514,
        IDC_CROSS = 32515,
        IDC_UPARROW = 32516,
        IDC_SIZE = 32640,
        IDC_ICON = 32641,
        IDC_SIZENWSE = 32642,
        IDC_SIZENESW = 32643,
        IDC_SIZEWE = 32644,
        IDC_SIZENS = 32645,
        IDC_SIZEALL = 32646,
        IDC_NO = 32648,
        IDC_HAND = 32649,
        IDC_APPSTARTING = 32650,
        IDC_HELP = 32651
    };

    /// <summary>
    /// Each member is one more than the one before, so CT_POINTER is 0, CT_EASTRESIZE is 6, CT_MOVE
    /// is 29 and CT_CUSTOM is 43. Inserting or reordering a member shifts every value after it.
    /// </summary>
    enum CeHCursor
    {
        CT_POINTER = 0,
        CT_CROSS = CT_POINTER + 1,
        CT_HAND = CT_CROSS + 1,
        CT_IBEAM = CT_HAND + 1,
        CT_WAIT = CT_IBEAM + 1,
        CT_HELP = CT_WAIT + 1,
        CT_EASTRESIZE = CT_HELP + 1,
        CT_NORTHRESIZE = CT_EASTRESIZE + 1,
        CT_NORTHEASTRESIZE = CT_NORTHRESIZE + 1,
        CT_NORTHWESTRESIZE = CT_NORTHEASTRESIZE + 1,
        CT_SOUTHRESIZE = CT_NORTHWESTRESIZE + 1,
        CT_SOUTHEASTRESIZE = CT_SOUTHRESIZE + 1,
        CT_SOUTHWESTRESIZE = CT_SOUTHEASTRESIZE + 1,
        CT_WESTRESIZE = CT_SOUTHWESTRESIZE + 1,
        CT_NORTHSOUTHRESIZE = CT_WESTRESIZE + 1,
        CT_EASTWESTRESIZE = CT_NORTHSOUTHRESIZE + 1,
        CT_NORTHEASTSOUTHWESTRESIZE = CT_EASTWESTRESIZE + 1,
        CT_NORTHWESTSOUTHEASTRESIZE = CT_NORTHEASTSOUTHWESTRESIZE + 1,
        CT_COLUMNRESIZE = CT_NORTHWESTSOUTHEASTRESIZE + 1,
        CT_ROWRESIZE = CT_COLUMNRESIZE + 1,
        CT_MIDDLEPANNING = CT_ROWRESIZE + 1,
        CT_EASTPANNING = CT_MIDDLEPANNING + 1,
        CT_NORTHPANNING = CT_EASTPANNING + 1,
        CT_NORTHEASTPANNING = CT_NORTHPANNING + 1,
        CT_NORTHWESTPANNING = CT_NORTHEASTPANNING + 1,
        CT_SOUTHPANNING = CT_NORTHWESTPANNING + 1,
        CT_SOUTHEASTPANNING = CT_SOUTHPANNING + 1,
        CT_SOUTHWESTPANNING = CT_SOUTHEASTPANNING + 1,
        CT_WESTPANNING = CT_SOUTHWESTPANNING + 1,
        CT_MOVE = CT_WESTPANNING + 1,
        CT_VERTICALTEXT = CT_MOVE + 1,
        CT_CELL = CT_VERTICALTEXT + 1,
        CT_CONTEXTMENU = CT_CELL + 1,
        CT_ALIAS = CT_CONTEXTMENU + 1,
        CT_PROGRESS = CT_ALIAS + 1,
        CT_NODROP = CT_PROGRESS + 1,
        CT_COPY = CT_NODROP + 1,
        CT_NONE = CT_COPY + 1,
        CT_NOTALLOWED = CT_NONE + 1,
        CT_ZOOMIN = CT_NOTALLOWED + 1,
        CT_ZOOMOUT = CT_ZOOMIN + 1,
        CT_GRAB = CT_ZOOMOUT + 1,
        CT_GRABBING = CT_GRAB + 1,
        CT_CUSTOM = CT_GRABBING + 1
    }
}
