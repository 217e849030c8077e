using System;
using System.IO;

namespace Tests
{
    // Runs each step as a program of its own: in a new AppDomain, with a Controller, commands and options of its
    // own, on one config file for all the steps, where the log is off (the tests' own Controller holds the log file).
    static class ProgramDomains
    {
        // after: a check run in each step's domain once the step is through (none when null).
        public static void Run(string appSettings, CrossAppDomainDelegate after, params CrossAppDomainDelegate[] steps)
        {
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"MakeLog\" value=\"False\" />" +
                appSettings + "</appSettings></configuration>");
            try
            {
                foreach (CrossAppDomainDelegate step in steps)
                {
                    AppDomain domain = AppDomain.CreateDomain("program", null,
                        new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
                    domain.SetData("step", step);
                    domain.SetData("after", after);
                    try { domain.DoCallBack(RunStep); }
                    finally { AppDomain.Unload(domain); }
                }
            }
            finally
            {
                File.Delete(config);
            }
        }

        static void RunStep()
        {
            // xunit's assertion exceptions do not cross domains: their text does.
            try
            {
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("step"))();
                CrossAppDomainDelegate after = (CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("after");
                if (after != null)
                    after();
            }
            catch (Exception e) { throw new Exception(e.ToString()); }
        }
    }
}
