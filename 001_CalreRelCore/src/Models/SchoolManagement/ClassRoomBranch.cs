namespace CalreRel.Core.Models.SchoolManagement
{
    /// <summary>
    /// A class room's branch letter (9-A, 9-B ...). The branch list's item values are these names,
    /// and a value that does not parse leaves None.
    /// </summary>
    public enum ClassRoomBranch
    {
        None = 0,
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L
    }
}
