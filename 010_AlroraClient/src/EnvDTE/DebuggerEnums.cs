namespace EnvDTE
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Enums carry TypeIdentifier with scope and name so they unify with the IDE's own enum types
    /// at run time.
    /// </summary>
    [TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgBreakpointConditionType"), Guid("2A594772-C146-11D2-8AD1-00C04F79E479")]
    public enum dbgBreakpointConditionType
    {
        dbgBreakpointConditionTypeWhenTrue = 1,
        dbgBreakpointConditionTypeWhenChanged = 2
    }

    [Guid("E940C60A-C68F-11D2-8AD6-00C04F79E479"), TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgDebugMode")]
    public enum dbgDebugMode
    {
        dbgDesignMode = 1,
        dbgBreakMode = 2,
        dbgRunMode = 3
    }

    [Guid("3A3329CE-C146-11D2-8AD1-00C04F79E479"), TypeIdentifier("80cc9f66-e7d8-4ddd-85b6-d9e6cd0e93e2", "EnvDTE.dbgHitCountType")]
    public enum dbgHitCountType
    {
        dbgHitCountTypeNone = 1,
        dbgHitCountTypeEqual = 2,
        dbgHitCountTypeGreaterOrEqual = 3,
        dbgHitCountTypeMultiple = 4
    }
}
