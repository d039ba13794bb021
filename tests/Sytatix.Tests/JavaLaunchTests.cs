/*
 * Calls SytatixProgram's private FindJava and StartSytatix through reflection, against a registry
 * folder and user folder that the constructor creates fresh. The single test adds registry keys
 * step by step. At each step it checks the exit code and message of the CLIException thrown.
 * Finally it starts Java and reads back the command line that run records.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Sytatix.Tests
{
    // SytatixProgram's Java discovery and launch, with HKLM in a registry folder of the test's own.
    // Mono reads MONO_REGISTRY_PATH once in a process, so this is the one test that uses it.
    public class JavaLaunchTests
    {
        readonly string registry = Stands.NewFolder();
        const string Jre = @"SOFTWARE\JavaSoft\Java Runtime Environment";
        readonly string home = Stands.NewFolder();

        public JavaLaunchTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.SetEnvironmentVariable("USERPROFILE", home);
        }

        static object Call(string method, params object[] args)
        {
            try
            {
                // Reflection wraps the callee's exception in TargetInvocationException. Rethrowing
                // the inner exception lets Assert.Throws see the CLIException itself.
                return typeof(SytatixProgram).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static void AssertFails(short code, string message, Action action)
        {
            CLIException e = Assert.Throws<CLIException>(action);
            Assert.Equal(code, e.ExitCode);
            Assert.Equal(message, e.ThisMessage);
        }

        // Each missing piece in turn, then the newest Java (by number: 1.6.0_3 is older than 1.6.0_24) started with the opts first.
        [Fact]
        public void JavaIsFoundAndStartedOrEachMissingPieceFailsWithItsCode()
        {
            AssertFails(ReturnCodes.NoJavaFound, "could not find valid Java installation", () => Call("FindJava"));
            Stands.WriteRegistryKey(registry, Jre);
            // The JRE key now exists but has no version subkeys.
            AssertFails(ReturnCodes.NoJavaVersionFound, "could not find Java version", () => Call("FindJava"));
            Stands.WriteRegistryKey(registry, Jre + @"\1.6.0_23", "JavaHome", Path.Combine(Stands.Stubs, "jre"));
            // 1.6.0_23 is rejected as out of date, while 1.6.0_24 below passes the version check.
            AssertFails(ReturnCodes.JavaOutOfDate, "invalid Java version", () => Call("FindJava"));
            Stands.WriteRegistryKey(registry, Jre + @"\1.6.0_3", "JavaHome", Path.Combine(Stands.Stubs, "jre"));
            AssertFails(ReturnCodes.JavaOutOfDate, "invalid Java version", () => Call("FindJava"));
            Stands.WriteRegistryKey(registry, Jre + @"\1.6.0_24", "JavaHome", home);
            // 1.6.0_24 is the newest version here, but its JavaHome is the empty user folder,
            // which has no bin/java.exe.
            AssertFails(ReturnCodes.NoJavaExecutable, "unable to find Java executable", () => Call("FindJava"));
            Stands.WriteRegistryKey(registry, Jre + @"\1.8.0_291", "JavaHome", Path.Combine(Stands.Stubs, "jre"));
            // If 1.8.0_45 were picked over 1.8.0_291, the path would lead to the empty user
            // folder. The asserted stubs path therefore shows that 291 outranks 45 by number.
            Stands.WriteRegistryKey(registry, Jre + @"\1.8.0_45", "JavaHome", home);
            string java = (string) Call("FindJava");
            Assert.Equal(Path.Combine(Stands.Stubs, "jre", "bin", "java.exe"), java);

            SytatixProgram.SetClassPath("");
            AssertFails(ReturnCodes.NoClassPath, "unable to build resources", () => Call("StartSytatix", java));
            SytatixProgram.SetClassPath("a.jar" + Path.PathSeparator + "b.jar");
            // A missing executable fails at process start and is reported as FailedLaunch.
            AssertFails(ReturnCodes.FailedLaunch, "unknown error", () => Call("StartSytatix", Path.Combine(home, "missing.exe")));

            // Options are separated by commas and line breaks. The expected command line shows
            // them split, trimmed and placed before -classpath.
            File.WriteAllText(Path.Combine(home, "opts"), "-Xmx512m,\r\n-Dsytatix.debug=true");
            SytatixProgram.SetServer("http://127.0.0.1:1/service/");
            // brand is a private static field, so it is set through reflection.
            typeof(SytatixProgram).GetField("brand", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "sytatix");
            Call("StartSytatix", java);

            string recorded = Path.Combine(home, "java-command-line.txt");
            // Polls up to 50 times at 100 ms, about 5 s, for the recorded command line.
            for (int tries = 0; tries < 50 && !File.Exists(recorded); tries++) Thread.Sleep(100);
            Assert.Equal("-Xmx512m -Dsytatix.debug=true -classpath a.jar" + Path.PathSeparator + "b.jar com.sytatix.ui.Main -server http://127.0.0.1:1/service/ -brand sytatix",
                File.ReadAllText(recorded).Trim());
        }
    }
}
