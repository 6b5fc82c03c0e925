namespace Alrora.Client
{
    using System;
    using ActiproSoftware.Text.Languages.CSharp.Implementation;
    using ActiproSoftware.Text.Languages.VB.Implementation;

    /// <summary>
    /// Loads the code editor's .NET language types at start-up, so a missing or broken editor
    /// assembly shows as a TypeLoadException here (logged by App.OnStartup) rather than when a
    /// code editor first opens.
    /// </summary>
    public static class ActiproStartup
    {
        public static void LoadActiproResolvers()
        {
            var languages = new[] { typeof(CSharpSyntaxLanguage), typeof(VBSyntaxLanguage) };
            foreach (var language in languages)
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(language.TypeHandle);
        }
    }
}
