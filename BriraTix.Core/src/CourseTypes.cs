/// <summary>
/// Values are numbered 0 to 7 in declaration order, so reordering changes them.
/// </summary>
public enum CourseTypes
{
    Builtin,
    Company,
    Creator,
    StandaloneTest,
    StandaloneEval,
    LinkedTest,
    LinkedEval,
    NONE,

    /// <summary>
    /// The upper-case spellings the playback uses, equal to the values above.
    /// </summary>
    COMPANY = Company,
    CREATOR = Creator,
    STANDALONETEST = StandaloneTest,
    STANDALONEEVAL = StandaloneEval,
    LINKEDTEST = LinkedTest,
    LINKEDEVAL = LinkedEval
}
