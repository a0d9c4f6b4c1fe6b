using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using telririx;
using Xunit;

namespace SAM3.Tests
{
    /// <summary>What no page can show: the designer's converter and the controls' own checks.</summary>
    public class LibraryTests
    {
        private class DesignerContext : ITypeDescriptorContext
        {
            public IContainer Container { get; } = new Container();
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void CheckBoxListConvertListsTheContainersCheckBoxLists()
        {
            var context = new DesignerContext();
            context.Container.Add(new CheckBoxList { ID = "cbl_Regions" });
            context.Container.Add(new TextBox { ID = "tb_Name" });
            context.Container.Add(new CheckBoxList { ID = "_ctl0_cbl_Platforms" });
            var converter = new CheckBoxListConvert();

            Assert.True(converter.GetStandardValuesSupported(context));
            Assert.Equal(new[] { "cbl_Regions", "cbl_Platforms" }, converter.GetStandardValues(context).Cast<string>());
        }

        /// <summary>
        /// Binds controls with missing properties in a domain of its own: Mono reads the entry
        /// assembly's configuration, so only there is App.config (whose connection strings
        /// PhoenixUtils takes) sure to be the one read.
        /// </summary>
        public class MissingProperties : MarshalByRefObject
        {
            private static string Error(Action bind)
            {
                try { bind(); return null; }
                catch (ApplicationException ex) { return ex.Message; }
            }

            public string[] Errors()
            {
                return new[]
                {
                    Error(new CodeListDropDown { DataTextField = "LookupTitle", CategoryValue = " " }.DataBind),
                    Error(new CodeListRadioButtonList { DataValueField = "LookupCode", CategoryValue = "Region" }.DataBind),
                    Error(new DataDropDownList { DataTextField = "FullName", DataTable = "" }.DataBind)
                };
            }
        }

        [Fact]
        public void MissingRequiredPropertiesAreNamed()
        {
            var domain = AppDomain.CreateDomain("library", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = typeof(LibraryTests).Assembly.Location + ".config"
            });
            try
            {
                var check = (MissingProperties)domain.CreateInstanceAndUnwrap(typeof(MissingProperties).Assembly.FullName, typeof(MissingProperties).FullName);
                Assert.Equal(new[]
                {
                    "WARNING: DataValueField CategoryValue is (are) missing.",
                    "These properties are required: DataTextField",
                    "These properties are required: , DataValueField, DataTable"
                }, check.Errors());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
