/// <summary>
/// Values are numbered 0 to 6 in declaration order, so reordering changes them.
/// </summary>
public enum CourseTypes
{
    Builtin,
    Company,
    Creator,
    StandaloneTest,
    StandaloneEval,
    LinkedTest,
    LinkedEval
}
