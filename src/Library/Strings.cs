/*
 * Holds the game's user-facing text as compile-time constants grouped by feature, plus a small
 * converter between non-negative integers and base-62 strings. Many constants are templates with
 * placeholder tokens such as %OPPONENT%, %REWARD% or {NAME}, and nothing here fills them in, so
 * the code that displays a string must substitute its tokens first. Base62 keeps no state.
 * ToBase62 produces digits from least to most significant by repeated division, and ToBase10 folds
 * them back from the left by repeated multiplication. Both index the same Table, so converting a
 * non-negative int to a string and back returns the original value.
 */
using System;

namespace Library
{
    /// <summary>
    /// Default class (DO NOT RENAME).
    /// Class to maintain important constants.
    /// </summary>
    public class Strings
    {
        #region SOCIAL_STRINGS
        /// <summary>
        /// Represets default social message
        /// </summary>
        public const string DEFAULT_ABOUT_TEXT = "Hey there! Let's get the battle started!";
        /// <summary>
        /// The %N% token stays in the literal as written. Because this is a const, its value is
        /// copied into every assembly that references it at compile time, so edits to any string
        /// here only take effect in callers that are rebuilt.
        /// </summary>
        public const string DLINK_INVITE_MESSAGE = "%N% is waiting for you to play!";
        public const string PROFILE_PIC = "mypic.jpeg";
        public const string QUEST_CENTER_AVAIALABLE_TEXT = "Quests will be available soon";


        #endregion

        #region GAME_STRINGS
        public const string MATCH_OF_THE_DAY = "MATCH OF THE DAY";
        #endregion

        #region POPUP_STRINGS
        public const string NO_INTERNET = "You are offline. Please check your internet.";
        #endregion

        #region NOTIFICATION_STRINGS
        /// <summary>
        /// The %OPPONENT% token in this string and the next must be replaced with exact matching
        /// spelling, including the percent signs, or the raw token shows in the notification.
        /// </summary>
        public const string MOVE_NOTIF = "%OPPONENT% played their move.";
        public const string GAME_START_NOTIF = "%OPPONENT% has started a game with you";
        #endregion

        #region DYNAMIC_STRINGS
        /// <summary>
        /// The %date% token is lower-case while most tokens here are upper-case, so any replacement
        /// must use this exact spelling.
        /// </summary>
        public const string PROFILE_JOINED_ON = "JOINED ON : %date%";
        /// <summary>
        /// Both nudge strings use the same %NAME% token, so a single replacement routine can serve
        /// both.
        /// </summary>
        public const string NUDGE = "%NAME% nudged you! Play your turn";
        public const string RECENTLY_NUDGED = "%NAME% was recently nudged, please try after some time";
        /// <summary>
        /// The literal holds an embedded newline and ends with a trailing space after "free!".
        /// Anything appended directly to it therefore starts one space after the exclamation mark.
        /// </summary>
        public const string INVITE_SHARE_TEXT = "Can you beat me in a game of Word Bingo?\nDownload now for free! ";
        /// <summary>
        /// Both reward strings share %REWARD%. With a value of 50, this one reads "50 coins" and
        /// the next reads "Earn 50 coins".
        /// </summary>
        public const string MOTD_PANEL_REWARD_TEXT = "%REWARD% coins";
        public const string MOTD_NEXT_GAME_PANEL_TEXT = "Earn %REWARD% coins";
        #endregion

        #region HEADER_TITLE_STRINGS
        public const string TITLE_WORD_BINGO = "Word Bingo";
        #endregion

        #region COINS_STRINGS
        public const string LOADING = "Loading";
        #endregion

        #region PROFILE_PIC_URL

        /// <summary>
        /// The template carries two tokens, %FB_ID% and %ACCESS_TOKEN%, and both must be filled
        /// before the address is usable. Its query asks for a large picture at 200 by 200, and the
        /// access token value ends up inside the query string.
        /// </summary>
        public const string FB_IMAGE_URL_STRING = "https://graph.facebook.com/%FB_ID%/picture?type=large&height=200&width=200&access_token=%ACCESS_TOKEN%";
        #endregion

        #region FTUE_STRINGS

        /// <summary>
        /// %COINS% is replaced with the amount to produce, for example, "Here are 100 coins!".
        /// </summary>
        public const string FTUE_COINS_INTRO_TEXT = "Here are %COINS% coins!";

        #endregion

        #region ONLINE_STATUS

        public const string ONLINE_TEXT = "Online Now!";
        public const string PLAYED_TODAY = "Played today!";
        /// <summary>
        /// Singular and plural forms are separate constants, so choosing between them is left to
        /// the code that formats the count. Only the plural forms carry a count token: %MINUTES%,
        /// %HOURS% and %DAYS%.
        /// </summary>
        public const string PLAYED_MINUTE_AGO = "Played 1 minute ago!";
        public const string PLAYED_MINUTES_AGO = "Played %MINUTES% minutes ago!";
        public const string PLAYED_HOUR_AGO = "Played 1 hour ago!";
        public const string PLAYED_HOURS_AGO = "Played %HOURS% hours ago!";
        public const string PLAYED_YESTERDAY = "Played yesterday!";
        public const string PLAYED_DAYS_AGO = "Played %DAYS% days ago!";
        public const string PLAYED_WEEK_AGO = "Played over a week ago!";

        #endregion

        #region REWARDED_VIDEO_MESSAGE

        public const string QC_FIRST_TASK_COMPLETE = "Well done! Collect rewards for completing your first goal!";
        public const string QC_TASK_COMPLETE = "Quest task completed! Claim reward now!";
        public const string REWARDED_AD_NOT_AVAILABLE_STR = "Video not available. Try again later.";
        /// <summary>
        /// %TIME% is a bare token, so whatever formats the remaining cooldown decides its units and
        /// layout.
        /// </summary>
        public const string REWARDED_AD_IN_COOLDOWN_STR = "More videos in %TIME%.";

        #endregion

        #region LEADERBOARD_MESSAGE

        /// <summary>
        /// Each prefix ends with a space so a value can be appended directly. For example, "Event
        /// unlocks " followed by LEADERBOARD_HEADER_SOON_SUFFIX gives "Event unlocks SOON", and
        /// "Event ends in " followed by a time text gives "Event ends in 2h".
        /// </summary>
        public const string LEADERBOARD_HEADER_UNLOCKS_AFTER_GAMES_PREFIX = "Event unlocks after ";
        public const string LEADERBOARD_HEADER_UNLOCKS_SOON_PREFIX = "Event unlocks ";
        public const string LEADERBOARD_HEADER_SOON_SUFFIX = "SOON";
        public const string LEADERBOARD_HEADER_STARTS_IN_TIME_PREFIX = "Event starts in ";
        public const string LEADERBOARD_HEADER_ENDS_IN_TIME_PREFIX = "Event ends in ";
        public const string LEADERBOARD_HEADER_STARTS_SOON_PREFIX = "Event starts ";
        public const string LEADERBOARD_COMPLETE_IN_GAME_NOTIF = "Leaderboard completed! Check the final standings.";

        #endregion

        #region GAME_OVER_STRINGS

        public const string LOSS_GAME_OVER = "HARD LUCK!";
        public const string WIN_GAME_OVER = "YOU WIN!";

        #endregion

        #region GAMEBOARD_STRINGS

        public const string REFILL_COINS_ON_STORE_SCREEN = "Refill your coins and give your opponent a tough fight";
        public const string MORE_GAMES_BUTTON_CONTEXTUAL_PROMPT = "Play other games while opponent is away";
        public const string SWAP_BUTTON_BETTER_TILES_PROMPT = "Need better letters? Swap the ones you wish to change";
        public const string SWAP_BUTTON_NO_VOWELS_PROMPT = "Uh! Difficult to make a word here. Try swapping the tiles";
        public const string SWAP_BUTTON_NO_INTERACTION_PROMPT = "Can't think of a word? SWAP for new letters";
        public const string NO_LETTERS_SELECTED_FOR_SWAP_PROMPT = "No letters are selected for swapping!";
        #endregion

        #region SOLOSERIES_STRINGS
        /// <summary>
        /// Both solo-series texts use %SOLO_BOT_NAME%, which differs from the %NAME% token used
        /// elsewhere, so each token needs its own replacement.
        /// </summary>
        public const string SOLO_SERIES_DAILY_CHALLENGE_REMINDER_TEXT = "%SOLO_BOT_NAME% is up and looking for you. Beat them before the challenge expires";
        public const string SOLO_SERIES_MOVE_REMINDER_TEXT = "%SOLO_BOT_NAME% is waiting for your turn. Play before the game expires";
        public const string SOLO_SERIES_DAILY_CHALLENGE_REMINDER_TITLE = "Daily Showdown Reminder";
        public const string SOLO_SERIES_MOVE_REMINDER_TITLE = "Reminder";
        #endregion

        #region D0

        // LocalNotification strings
        public const string D0_REMINDER_NOTIF_TEXT = "Can you make a word with these Tiles?";
        public const string D0_GAME_START_NOTIF_TEXT = "How about a quick game?";
        public const string D0_WORD_REVEAL_NOTIF_TEXT = "Here's a word you can play!";
        /// <summary>
        /// The literal contains emoji characters, so the source file's encoding must preserve them.
        /// </summary>
        public const string D0_WORD_REVEAL_NOTIF_TEXT_NOTIF_OPTS_V2 = "Tap ⬇️ to reveal your word";

        // Push Notification strings
        public const string D0_GAME_START_TITLE = "There’s a new Challenger in your town!";
        public const string D0_WORD_REVEAL_TITLE = "Let this be between us";

        // Common strings
        public const string D0_COME_BACK_NOTIF_TITLE = "You forgot your Welcome Bonus!";
        public const string D0_COME_BACK_NOTIF_TEXT = "Tap to claim now";
        public const string D0_COME_BACK_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "Welcome Bonus awaits";
        public const string D0_COME_BACK_NOTIF_SUBTITLE_NOTIF_OPTS_VARIANT = "Hurry up and collect your reward";
        public const string D0_TURN_NOTIF_TITLE = "Don’t be shy! Make a move!";
        public const string D0_TURN_NOTIF_TEXT = "Tap here to play your turn!";
        public const string D0_GET_REWARD_TITLE = "Ka-ching! Keep your eyes on the prize!";
        public const string D0_GET_REWARD_TEXT = "Just a few moves away to claim rewards!";

        /// <summary>
        /// The title ends with an emoji after an ellipsis made of three ASCII dots.
        /// </summary>
        public const string D0_GET_REWARD_TITLE_NOTIF_OPTS_VAR = "Few moves away...🎁";
        public const string D0_GET_REWARD_SUBTITLE_NOTIF_OPTS_VAR = "Play a few more moves and earn exciting rewards";

        #endregion

        #region D1

        public const string D1_NON_RETURNER_TITLE = "Come on, give me a break will you?";
        public const string D1_NON_RETURNER_TEXT = "Take a chance on me!";
        public const string D1_LB_UNLOCKED_TITLE = "Yay! You’ve made it on our leaderboard!";
        public const string D1_LB_UNLOCKED_TEXT = "Check to see where you & your friends are at!";

        #endregion

        #region LAPSER_MARKETTING
        /// <summary>
        /// This holds the same text as D0_REMINDER_NOTIF_TEXT but is a separate constant, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public const string LAPSER_L2_NOTIF_TEXT = "Can you make a word with these Tiles?";
        public const string LAPSER_L3_NOTIF_TITLE = "Players are online!";
        public const string LAPSER_L3_NOTIF_TEXT = "Don’t miss out on all the fun!";
        /// <summary>
        /// The literal ends with a Unicode ellipsis followed by a trailing space, and that space is
        /// part of the displayed title.
        /// </summary>
        public const string LAPSER_L4_NOTIF_TITLE = "Hey you, it’s been a while… ";
        public const string LAPSER_L4_NOTIF_TEXT = "Drop by, win some games, collect coins & learn new words!";

        public const string LAPSER_L5_NOTIF_TITLE = "We admit it! It's TRUE!";
        /// <summary>
        /// A trailing space after "YOU!" is part of the value.
        /// </summary>
        public const string LAPSER_L5_NOTIF_TEXT = "The game is empty without YOU! ";
        public const string LAPSER_L6_NOTIF_TITLE = "All work & no play?";
        public const string LAPSER_L6_NOTIF_TEXT = "Take a quick break and play Word Bingo!";
        public const string LAPSER_L7_NOTIF_TITLE = "We miss you, you’re our favourite";
        public const string LAPSER_L7_NOTIF_TEXT = "Come back to Word Bingo";

        public const string LAPSER_L30_NOTIF_TITLE = "We haven't seen you in 30 days!";
        public const string LAPSER_L30_NOTIF_TEXT = "(Not that we're counting)...how about a game?";

        public const string LAPSER_L3_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "Help us find this person!";
        /// <summary>
        /// This uses the brace-style token {NAME} and an embedded newline, unlike the %NAME% style
        /// in the nudge strings. A replacement written for one style will not match the other.
        /// </summary>
        public const string LAPSER_L3_NOTIF_TEXT_NOTIF_OPTS_VARIANT = "{NAME}\nmissing for 3 days from Word Bingo";

        public const string LAPSER_L4_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "It’s time for Word Bingo";
        public const string LAPSER_L4_NOTIF_TEXT_NOTIF_OPTS_VARIANT = "Drop by and enjoy a brain jam session";

        public const string LAPSER_L5_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "Lots of players are online!";
        public const string LAPSER_L5_NOTIF_TEXT_NOTIF_OPTS_VARIANT = "Come and play with others. Don’t miss out!";

        public const string LAPSER_L6_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "Brain-time is game-time";
        public const string LAPSER_L6_NOTIF_TEXT_NOTIF_OPTS_VARIANT = "Fire those neurons with a game of Word Bingo";

        public const string LAPSER_L7_NOTIF_TITLE_NOTIF_OPTS_VARIANT = "Are you game?";
        public const string LAPSER_L7_NOTIF_TEXT_NOTIF_OPTS_VARIANT = "Come in for a quick game of Word Bingo and have fun";
        #endregion

        #region TRY_AGAIN_STRINGS
        public const string TRY_AGAIN_TEXT = "Oops! Some error occured. Please try again after some time.";
        #endregion

        #region GAMEBOARD_STRINGS
        /// <summary>
        /// The {length} token is meant to be replaced with a letter count, as in "a 7 letter word".
        /// This sits in a second GAMEBOARD_STRINGS region, and region names have no effect on
        /// compilation.
        /// </summary>
        public const string GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT = "Oops! Can’t play greater than a {length} letter word";
        #endregion

        #region DLR_STRINGS
        /// <summary>
        /// The step constants come in pairs, a title and a text for each suffix from 1 to 7,
        /// followed by the feature, lapser, milestone and previous-state variants.
        /// </summary>
        public const string DLR_CONTINUOUS_1_NOTIF_TITLE = "You've done it once, can you do it again?";
        public const string DLR_CONTINUOUS_1_NOTIF_TEXT = "Continue your Daily Reward Streak!";
        public const string DLR_CONTINUOUS_2_NOTIF_TITLE = "YESSS!!! A HATTRICK!!!";
        public const string DLR_CONTINUOUS_2_NOTIF_TEXT = "YESSS!!! A HATTRICK!!!";
        public const string DLR_CONTINUOUS_3_NOTIF_TITLE = "Coins Incoming!";
        public const string DLR_CONTINUOUS_3_NOTIF_TEXT = "Don't miss out on your FREE coins!";
        public const string DLR_CONTINUOUS_4_NOTIF_TITLE = "Keep your 5 Day Streak Alive!";
        public const string DLR_CONTINUOUS_4_NOTIF_TEXT = "Don't let your efforts go in vain";
        public const string DLR_CONTINUOUS_5_NOTIF_TITLE = "Take a moment to see how far you've come.";
        public const string DLR_CONTINUOUS_5_NOTIF_TEXT = "P.S Your FREE coins are here!";
        public const string DLR_CONTINUOUS_6_NOTIF_TITLE = "Woo-hoot! You're on a HOT Streak!";
        public const string DLR_CONTINUOUS_6_NOTIF_TEXT = "Here is a Special Delivery for YOU!";
        /// <summary>
        /// The bracketed check marks are Unicode characters that are part of the displayed text.
        /// </summary>
        public const string DLR_CONTINUOUS_7_NOTIF_TITLE = "New Week [✓] 7 Days [✓] BIGGER Rewards [✓]";
        public const string DLR_CONTINUOUS_7_NOTIF_TEXT = "Collect your FREE coins right now!";
        public const string DLR_FEATURE_NOTIF_TITLE = "A Special Bonus has your name on it!";
        public const string DLR_FEATURE_NOTIF_TEXT = "Collect your FREE coins right now!";
        public const string DLR_LAPSER_NOTIF_TITLE = "New Day [✓] Morning Coffee[✓] Daily Coins[?]";
        public const string DLR_LAPSER_NOTIF_TEXT = "Grab your FREE reward now!";
        public const string DLR_PREVIOUS_MILESTONE_NOTIF_TITLE = "Don't miss out on the upcoming EPIC Gift Box!";
        public const string DLR_PREVIOUS_MILESTONE_NOTIF_TEXT = "Save your Daily Reward Streak";
        public const string DLR_PREVIOUS_LAPSER_NOTIF_TITLE = "Now Showing: Daily FREE Coins!";
        public const string DLR_PREVIOUS_LAPSER_NOTIF_TEXT = "Up Next: GIFT BOX!";
        public const string DLR_MILESTONE_NOTIF_TITLE = "COIN you believe it? Your Gift Box is HERE!";
        public const string DLR_MILESTONE_NOTIF_TEXT = "Congratulations!";
        public const string DLR_MILESTONE_LAPSER_NOTIF_TITLE = "What's better than ONE Reward? ...";
        public const string DLR_MILESTONE_LAPSER_NOTIF_TEXT = "TWO REWARDS! Grab your FREE coins & Gift Box!";

        /// <summary>
        /// These variants give a second title and text for each DLR_CONTINUOUS step. The streak
        /// counts quoted in the text run one ahead of the suffix, so _4 mentions a 5 day streak and
        /// _6 a 7 day streak.
        /// </summary>
        public const string DLR_CONTINUOUS_1_TITLE_NOTIF_OPTS_V2 = "2x your rewards";
        public const string DLR_CONTINUOUS_1_TEXT_NOTIF_OPTS_V2 = "Continue your Daily Reward streak!";
        public const string DLR_CONTINUOUS_2_TITLE_NOTIF_OPTS_V2 = "On a hattrick!";
        public const string DLR_CONTINUOUS_2_TEXT_NOTIF_OPTS_V2 = "Continue your streak and claim rewards!";
        public const string DLR_CONTINUOUS_3_TITLE_NOTIF_OPTS_V2 = "4x sweeter reward!";
        public const string DLR_CONTINUOUS_3_TEXT_NOTIF_OPTS_V2 = "Claim rewards and maintain your sweet streak!";
        public const string DLR_CONTINUOUS_4_TITLE_NOTIF_OPTS_V2 = "On a 5 day streak!";
        public const string DLR_CONTINUOUS_4_TEXT_NOTIF_OPTS_V2 = "Keep your 5 day streak alive!";
        public const string DLR_CONTINUOUS_5_TITLE_NOTIF_OPTS_V2 = "6 days streak!";
        public const string DLR_CONTINUOUS_5_TEXT_NOTIF_OPTS_V2 = "Don’t miss out on your awesome streak and reward";
        public const string DLR_CONTINUOUS_6_TITLE_NOTIF_OPTS_V2 = "7x better rewards";
        public const string DLR_CONTINUOUS_6_TEXT_NOTIF_OPTS_V2 = "Your 7 day streak brings you better rewards";
        public const string DLR_CONTINUOUS_7_TITLE_NOTIF_OPTS_V2 = "Coins Incoming!";
        public const string DLR_CONTINUOUS_7_TEXT_NOTIF_OPTS_V2 = "New Week comes with newer rewards";
        public const string DLR_MILESTONE_TITLE_NOTIF_OPTS_V2 = "Here’s a special gift!";
        public const string DLR_MILESTONE_TEXT_NOTIF_OPTS_V2 = "Your wait is over! Claim your special gift today";
        public const string DLR_MILESTONE_LAPSER_TITLE_NOTIF_OPTS_V2 = "Special gift awaits!";
        public const string DLR_MILESTONE_LAPSER_TEXT_NOTIF_OPTS_V2 = "Don’t miss out, Grab your special gift now!";
        public const string DLR_FEATURE_NOTIF_OPTS_V2_TITLE = "Daily rewards await";
        public const string DLR_FEATURE_NOTIF_OPTS_V2_TEXT = "Hurry! Claim your daily rewards now";
        public const string DLR_LAPSER_NOTIF_OPTS_V2_TITLE = "Reward is waiting";
        public const string DLR_LAPSER_NOTIF_OPTS_V2_TEXT = "Your rewards are waiting to be collected!";
        #endregion
    }

    /// <summary>
    /// Converts between int values and base-62 strings. Each character's position in Table is its
    /// digit value: '0' to '9' are 0 to 9, 'a' to 'z' are 10 to 35, and 'A' to 'Z' are 36 to 61.
    /// </summary>
    public class Base62
    {
        /// <summary>
        /// Both methods read digit values from this one ordering. Reordering it changes the mapping
        /// in both directions, so a string encoded before the change would decode to a different
        /// number afterwards.
        /// </summary>
        private const string Table = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Reads the digits from most to least significant, multiplying the running total by 62
        /// before adding each digit. For "21" the value goes 0, then 2, then 2*62+1 = 125. An empty
        /// string skips the loop and returns 0.
        /// </summary>
        public static int ToBase10(string num)
        {
            int len = num.Length;
            int value = 0;
            for (int i = 0; i < len; i++)
            {
                // IndexOf compares characters exactly, so case matters. For example, 'b' is digit
                // 11 while 'B' is digit 37.
                value = 62 * value + Table.IndexOf(num[i]);
            }

            return value;
        }

        /// <summary>
        /// Emits the least significant digit first and prepends each higher digit. For 0, the digit
        /// is 0 and the quotient is 0, so the loop never runs and the result is "0". For 61 the
        /// result is "Z", and for 62 the loop prepends '1' to '0', giving "10".
        /// </summary>
        public static string ToBase62(int num)
        {
            int digit = num % 62;
            var base62String = Table[digit].ToString();
            // This is integer division by 62 for non-negative input. For 125, quotient becomes 2, the
            // loop prepends Table[2], and the result is "21".
            var quotient = (int)Math.Floor((double)num / 62);
            // The loop stops once the quotient reaches 0, so the result has no leading zero digits
            // except for the single "0" that zero itself produces.
            while (quotient > 0)
            {
                // The digit must be taken before the quotient is divided again, or a place would
                // be skipped. For 3844, the first digit is 0 with quotient 62; the next pass gives
                // digit 0 with quotient 1; the last gives digit 1 with quotient 0, producing
                // "100".
                digit = quotient % 62;
                quotient = (int)Math.Floor((double)quotient / 62);
                base62String = Table[digit] + base62String;
            }

            // The returned string decodes through ToBase10 back to the input, for example "100" to
            // 1*62*62 = 3844.
            return base62String;
        }
    }


}
