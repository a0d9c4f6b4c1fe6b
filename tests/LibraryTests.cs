/*
 * Tests library controls outside any page: a type converter given a hand-built designer context,
 * and list controls bound inside a separate AppDomain. InLibraryDomain builds that domain on the
 * test assembly's own .config and unloads it afterwards, even when the call throws. Create makes
 * one of the MarshalByRefObject helpers there and returns a proxy, and the string arrays that the
 * proxies return cross back for comparison. MissingProperties gathers the ApplicationException
 * text raised by controls bound without required properties, and OwnConnection binds lookups that
 * each carry their own connection string.
 */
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
        /// <summary>
        /// A minimal designer context: only Container holds anything, and every other member
        /// returns null or does nothing.
        /// </summary>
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
            // The TextBox is skipped and the _ctl0_ prefix is stripped, so _ctl0_cbl_Platforms is
            // listed as cbl_Platforms.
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
                // Returns null when binding succeeds and the message when it throws
                // ApplicationException; any other exception passes through to the caller.
                try { bind(); return null; }
                catch (ApplicationException ex) { return ex.Message; }
            }

            public string[] Errors()
            {
                return new[]
                {
                    Error(new CodeListDropDown { DataTextField = "LookupTitle", CategoryValue = " " }.DataBind),
                    Error(new CodeListRadioButtonList { DataValueField = "LookupCode", CategoryValue = "Region" }.DataBind),
                    Error(new DataDropDownList { DataTextField = "FullName", DataTable = "" }.DataBind),
                    Error(new SampleAuditor { DataTextField = "FullName", DataValueField = "UserNo" }.DataBind)
                };
            }
        }

        /// <summary>
        /// Binds lookups while the shared connection points nowhere, so each reaches the database
        /// only through the ConnectionString that it was given.
        /// </summary>
        public class OwnConnection : MarshalByRefObject
        {
            private static string Items(ListControl list)
            {
                list.DataBind();
                // Returns the bound items as value=text pairs joined by commas, such as 2=Bob
                // Jones,3=Carol White.
                return string.Join(",", list.Items.Cast<ListItem>().Select(item => item.Value + "=" + item.Text));
            }

            public string[] Lookups(string connectionString)
            {
                // Port 1 on the loopback address with a 2-second timeout, so any lookup that falls
                // back on the shared connection fails rather than returning rows.
                PhoenixUtils.MyConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=2;User ID=sam;Password=sam";
                return new[]
                {
                    Items(new DataDropDownList { ConnectionString = connectionString, DataTable = "smart.sam3_ReportMonth", DataTextField = "ReportMonth", DataValueField = "ReportMonth", HeaderText = "-- Month --" }),
                    Items(new SampleAuditor { ConnectionString = connectionString, DataTable = "smart.sem_qry_SammpleAuditor", SampleNo = "7", DataTextField = "FullName", DataValueField = "UserNo" }),
                    Items(new CodeListCheckBoxList { ConnectionString = connectionString, CategoryValue = "Platform", DataTextField = "LookupTitle", DataValueField = "LookupCode" }),
                    Items(new CodeListDropDown { ConnectionString = connectionString, CategoryValue = "Region", DataTextField = "LookupTitle", DataValueField = "CodeListNo" }),
                    Items(new p10_DropDown { ConnectionString = connectionString, DataTable = "smart.p10_CodeList", CategoryValue = "Priority", DataTextField = "LookUpTitle", DataValueField = "SortOrder" })
                };
            }
        }

        private static T InLibraryDomain<T>(Func<AppDomain, T> run)
        {
            // ApplicationBase lets the new domain load the test and library assemblies from this
            // folder, and ConfigurationFile makes the test assembly's config the one it reads.
            var domain = AppDomain.CreateDomain("library", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = typeof(LibraryTests).Assembly.Location + ".config"
            });
            try
            {
                return run(domain);
            }
            finally
            {
                // Unloading in finally also discards static state set inside the domain, such as
                // the shared connection string, whether run returns or throws.
                AppDomain.Unload(domain);
            }
        }

        private static T Create<T>(AppDomain domain)
        {
            // Both helper types derive from MarshalByRefObject, so this returns a proxy and their
            // methods run inside the new domain.
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        [Fact]
        public void MissingRequiredPropertiesAreNamed()
        {
            // The four messages match the four binds in order: a CategoryValue of one space counts
            // as missing, and each other control names the properties it was not given.
            Assert.Equal(new[]
            {
                "WARNING: DataValueField CategoryValue is (are) missing.",
                "These properties are required: DataTextField",
                "These properties are required: , DataValueField, DataTable",
                "These properties are required: , DataTable"
            }, InLibraryDomain(domain => Create<MissingProperties>(domain).Errors()));
        }

        [Fact]
        public void LookupsUseTheirOwnConnectionAndValueColumn()
        {
            // The value column decides each list's values: CodeListNo gives 6 and 7 for the
            // regions, and SortOrder gives 1 to 4 for the priorities.
            Assert.Equal(new[]
            {
                // Text and value from one column: the header row's value is its text.
                "-- Month --=-- Month --,2026-10=2026-10,2026-11=2026-11",
                "2=Bob Jones,3=Carol White",
                "1=Facets,2=QNXT",
                "6=East,7=West",
                "1=High,2=Medium,3=Low,4=Obsolete"
            }, InLibraryDomain(domain => Create<OwnConnection>(domain).Lookups(Db.ConnectionString)));
        }
    }
}
