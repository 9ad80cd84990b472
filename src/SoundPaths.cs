/*
 * Holds the content paths of the game's sound effects as static properties with default values,
 * and any of them can be reassigned at run time. Several entries start from another entry's value,
 * and some unrelated entries share one path.
 */
namespace DrareVik.Sudoku.Shared
{

    public static class SoundPaths
    {
        public static string GenericButton { get; set; } = "Audio/likedsounds2/retro_ui_menu_simple_click_08";
        public static string GenericTile { get; set; } = "Audio/likedsounds/bong_001_s";

        public static string NewGame { get; set; } = "Audio/likedsounds2/happy_collect_item_01_2";
        public static string PopupAppear { get; set; } = "Audio/likedsounds2/ui_menu_button_beep_08";
        /// <summary>
        /// Static initialisers run in textual order, so ButtonYes copies NewGame's path once when
        /// the type initialises. Assigning NewGame later leaves ButtonYes unchanged, and the same
        /// holds for ButtonBack and Hint, which copy GenericButton.
        /// </summary>
        public static string ButtonYes { get; set; } = NewGame;
        public static string ButtonBack { get; set; } = GenericButton;
        public static string ButtonNo { get; set; } = "Audio/likedsounds2/ui_menu_button_beep_01";

        public static string ScoreAppear { get; set; } = "Audio/likedsounds/Bleep_07";
        public static string ScoreMedalAppear { get; set; } = "Audio/likedsounds/8bit/Fruit collect 1";

        public static string LevelComplete { get; set; } = "Audio/likedsounds/8bit/Big Egg collect 1";

        /// <summary>
        /// Defaults to null, while PuzzleCompleteSound beside it has a path.
        /// </summary>
        public static string PuzzleComplete { get; set; } = null;
        public static string PuzzleCompleteSound { get; set; } = "Audio/likedsounds2/music_sting_short_groovy_flute_01";

        public static string TutorialAppear { get; set; } = "Audio/likedsounds/drop_002";
        public static string ButtonTutorialNextPrev { get; set; } = "Audio/likedsounds/drop_002";
        
        public static string OptionsToggle { get; set; } = "Audio/likedsounds/drop_002";

        public static string Hint { get; set; } = GenericButton;
        public static string Correct { get; set; } = "Audio/likedsounds2/chime_tinkle_wood_bell_positive_07_s";
        public static string Correct2 { get; set; } = "Audio/likedsounds2/chime_tinkle_wood_bell_positive_05_s";
        public static string Correct3 { get; set; } = "Audio/likedsounds2/chime_tinkle_wood_bell_positive_06_s";
        public static string Wrong { get; set; } = "Audio/likedsounds2/retro_ui_menu_error_08";

    }
}
