/*
 * Holds only a test index, which starts at zero.
 */
namespace BriraTix.Player.Model;

public class TestEval
{
    public TestEval()
    {
        TestIndex = 0;
    }

    public int TestIndex { get; set; }
}
