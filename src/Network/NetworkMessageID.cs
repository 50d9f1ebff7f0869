namespace AvatarParty.Network
{
    /// <summary>
    /// Members are numbered by declaration order, so adding one anywhere but the end renumbers
    /// every later ID.
    /// </summary>
    public enum NetworkMessageID
    {
        DISMISS_DIALOG,		// a dialog should be closed
        SET_PLAYER_ON_PT,   // set: playerID, x, y
        NEW_TURN_ORDER,     // turn order changed
        NEW_QUESTION,       // a new trivia game was started
        QUESTION_ANSWER,    // the answer in a trivia game changed
        WARP,               // a player is warping
        DICE_1,             // non dice spaces
        DICE_2,
        DICE_NEW,           // new dice spaces
        DICE_MYST_NUM,      // mystery dice
        DICE_MYST_DIR,
        DICE_BOOMGATE,      // desert dice
        DICE_ARROW          // arrowstick dice
    }
}
