/*
 * Holds one game's question list and template, with an index and question count that both start at
 * zero; NumOfQs is set separately from QuestionList.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;
public class Game
{
    public Game()
    {
        GameIndex = 0;
        NumOfQs = 0;
        QuestionList = new List<GameData>();
    }

    public int GameIndex { get; set; }
    public int NumOfQs { get; set; }
    public string Template { get; set; }
    public List<GameData> QuestionList { get; set; }
}
