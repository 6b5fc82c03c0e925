/*
 * View model for the HL7-to-CDA transform device. The constructor seeds a new configuration with a
 * SampleCDA Razor template, a Template Context code file and one transform, so DefaultExpression
 * has something to run. SetDeviceContext supplies a Razor engine, kept while the configured
 * language is unchanged, with all templates registered. ToggleCodeLanguage either resets the code
 * to language defaults after confirmation or switches the language back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Device.TransformDevice;
using Alrora.Share;


namespace Alrora.Device
{
    public class Hl7CdaDeviceViewModel : TransformViewModel
    {

        /// <summary>
        /// Last template engine created by SetDeviceContext()
        /// </summary>
        private RazorEngine _razorEngine;

        /// <summary>
        /// Language the current template engine was initialized with
        /// </summary>
        private Language _razorEngineLanguage;

        /// <summary>
        /// Keeps the constructor's config argument; ToggleCodeLanguage reads the language and code
        /// files from it.
        /// </summary>
        private TransformDeviceConfiguration hl7Config;

        public Hl7CdaDeviceViewModel(TransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
            : base(config, deviceUIParams)
        {
            hl7Config = config;
            // Seeding happens only when the configuration has no templates, so a loaded
            // configuration with its own templates is left as it is. The sample's model directive
            // is rewritten to TransformCode.
            if (!config.BaseClassCode.Templates.Any())
            {
                // configure hl7cda presets for new configs 
                Config.BaseClassCode.Templates.Add(new CodeFile()
                                                       {
                                                           CodeFileName = "SampleCDA",
                                                           Code = Resources.HL7CDACommon_CDASampleTemplate.Replace("@model CustomDevice", "@model TransformCode"),
                                                           IsTemplate = true
                                                       });
                Config.BaseClassCode.CodeFiles.Add(new CodeFile()
                                                       {
                                                           CodeFileName = "Template Context",
                                                           Code = Resources.HL7CDACommon_TemplateContext
                                                       });
            }
            if (Config.Transforms.Count == 0)
            {
                AddTransform(null); // needed so DefaultExpression works below
            }
            this.DefaultSelectedFunctionsCategory = "HL7->CDA" ;
        }


        /// <summary>
        ///     Our default source code inside either the C# or VB.NET editor when the devices are first added.
        /// </summary>
        public override string PrimaryClassCode
        {
            get
            {
                // Chooses the default user code by the current language; any value other than
                // Csharp gets the Visual Basic resource.
                return (DeviceConfiguration.BaseClassLanguage == Language.Csharp) ? Resources.HL7CDACommon_UserCode_CSharp : Resources.HL7CDACommon_UserCode_VisualBasic;
            }
        }

        /// <summary>
        /// Adds the razor engine to the deviceContext
        /// </summary>
        /// <param name="deviceContext"></param>
        public override void SetDeviceContext(Dictionary<string, object> deviceContext)
        {
            //build new engine from customtransformdevice razor engine
            if (_razorEngine == null || _razorEngineLanguage != DeviceConfiguration.BaseClassLanguage)
            {
                // The engine is rebuilt whenever the configured language differs from the one it
                // was initialized with.
                _razorEngine = new RazorEngine();
                _razorEngineLanguage = DeviceConfiguration.BaseClassLanguage;
                _razorEngine.Initialize(_razorEngineLanguage, true, true, false);
            }

            // Templates are registered on every call, also on a reused engine, under "~/" plus the
            // file name, e.g. "~/SampleCDA".
            foreach (var template in DeviceConfiguration.BaseClassCode.Templates)
            {
                _razorEngine.RegisterTemplate(String.Format("~/{0}", template.CodeFileName), template.Code);
            }

            // An existing razorEngine entry is kept, so a context that already has one does not
            // receive an engine rebuilt here.
            if (!deviceContext.ContainsKey("razorEngine"))
                deviceContext.Add("razorEngine", _razorEngine);

        }

        /// <summary>
        /// Default syntax expression with which new transforms are added.
        /// </summary>
        public override string DefaultExpression
        {
            get
            {
                // Names the SampleCDA template the constructor seeds; the format call has no
                // arguments and returns the text unchanged.
                return String.Format("RunTemplate(TemplateFiles.SampleCDA)");
            }
        }


        /// <summary>
        /// Toggle between VB and C#
        /// </summary>
        public override void ToggleCodeLanguage()
        {
            // The decline branch flips the language back, which shows the property already holds
            // the newly chosen language here; the defaults below are picked for it.
            var curLanguage = hl7Config.BaseClassLanguage;

            MessageBoxResult messageBoxResult = MessageBox.Show("Warning! Changing the target language will reset the device code back to a default state. You will lose any existing custom methods, service references, and database connections.\n\nContinue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (messageBoxResult == MessageBoxResult.Yes)
            {
                if (CodeEditor != null && CodeEditor.IsVisible)
                {
                    CodeEditor.Close();
                }

                // All code files are dropped and the boilerplate merged back in, so custom
                // methods, service references and connections are lost, as the warning says;
                // templates are not cleared.
                Config.BaseClassCode.CodeFiles.Clear();
                Config.MergeConfigWithBoilerPlate();

                //reset Transformcode.cs
                var notBoilerPlate = hl7Config.BaseClassCode.CodeFiles.FirstOrDefault(e => e.CodeFileName == "TransformCode");
                // Only files found by name are overwritten; a missing TransformCode file is not
                // recreated, while a missing Template Context is added below.
                if (notBoilerPlate != null)
                {
                    notBoilerPlate.Code = (curLanguage == Language.Csharp) ?
                                              Resources.HL7CDACommon_UserCode_CSharp : Resources.HL7CDACommon_UserCode_VisualBasic;
                }
                //reset template context
                var templateContext = hl7Config.BaseClassCode.CodeFiles.FirstOrDefault(e => e.CodeFileName == "Template Context");
                var newCode = (curLanguage == Language.Csharp) ?
                                Resources.HL7CDACommon_TemplateContext : Resources.HL7CDACommon_TemplateContextVB;
                if (templateContext != null)
                    templateContext.Code = newCode;
                else
                {
                    Config.BaseClassCode.CodeFiles.Add(new CodeFile { Code = newCode, CodeFileName = "Template Context" });
                }
                //reset SampleCDA.cs
                var outputCode = hl7Config.BaseClassCode.Templates.FirstOrDefault(e => e.CodeFileName == "SampleCDA");
                // Only the SampleCDA template is reset; other templates keep their code.
                if (outputCode != null)
                {
                    outputCode.Code = (curLanguage == Language.Csharp) ?
                                                Resources.HL7CDACommon_CDASampleTemplate.Replace("@model CustomDevice", "@model TransformCode") :
                                                Resources.HL7CDACommon_CDASampleTemplateVB.Replace("@model CustomDevice", "@model TransformCode");
                }
                // These run after the code files are replaced, so the generated class, transform
                // UIs and editor language are rebuilt from the new defaults.
                SetLanguage(true);
                CreateQClass();

                Config.Transforms.ForEach(e => e.ResetUIs());
                Config.BaseClassCode.ResetSyntaxEditorLanguage(Config.BaseClassLanguage);
            }
            else
            {
                // Queued on the dispatcher so the language flips back after this call returns
                // rather than during it; IsLanguageReverting is raised first, so it is already
                // true when the property changes.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsLanguageReverting = true;
                    Config.BaseClassLanguage = (Config.BaseClassLanguage == Language.Csharp) ? Language.VisualBasic : Language.Csharp;
                }));
            }
        }
    }
}
