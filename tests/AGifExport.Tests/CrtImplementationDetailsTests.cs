/*
 * Tests two runtime helpers from the CrtImplementationDetails namespace. The first test loads
 * handlers into a throwaway AppDomain and watches their order through a Recorder shared with the
 * test's domain. The second test checks how ModuleLoadExceptionHandlerException formats its two
 * inner exceptions and that it survives a BinaryFormatter round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CrtImplementationDetails;
using Xunit;

namespace AGifExport.Tests
{
    /// <summary>
    /// Collects, in the test's domain, the calls made by handlers running in a child domain.
    /// </summary>
    public class Recorder : MarshalByRefObject
    {
        /// <summary>
        /// Only code in the test's domain reads this list. Child-domain handlers add to it through
        /// a remoting proxy.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public void Add(string call)
        {
            this.Calls.Add(call);
        }
    }

    public class CrtImplementationDetailsTests
    {
        /// <summary>
        /// Runs inside the child domain through DoCallBack. It reads the Recorder proxy back from
        /// the domain data, and the two handlers capture that proxy.
        /// </summary>
        private static void AddTwoHandlers()
        {
            Recorder recorder = (Recorder)AppDomain.CurrentDomain.GetData("recorder");
            ModuleUninitializer._ModuleUninitializer.AddHandler(delegate { recorder.Add("first"); });
            ModuleUninitializer._ModuleUninitializer.AddHandler(delegate { recorder.Add("second"); });
        }

        [Fact]
        public void HandlersRunLastAddedFirstWhenTheDomainUnloads()
        {
            Recorder recorder = new Recorder();
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
            AppDomain domain = AppDomain.CreateDomain("child", null, setup);
            // Recorder derives from MarshalByRefObject, so the child domain gets a proxy to this
            // instance rather than a copy, and its Add calls land here.
            domain.SetData("recorder", recorder);
            domain.DoCallBack(AddTwoHandlers);
            // Adding handlers must not run them. They only run once the domain unloads.
            Assert.Empty(recorder.Calls);
            AppDomain.Unload(domain);
            // Handlers are added first, then second. They ran second, then first, so they run in
            // reverse order of adding.
            Assert.Equal(new[] { "second", "first" }, recorder.Calls);
        }

        [Fact]
        public void HandlerExceptionShowsBothSectionsAndSurvivesSerialization()
        {
            ModuleLoadExceptionHandlerException exception = new ModuleLoadExceptionHandlerException("load failed", new InvalidOperationException("primary"), new ArgumentException("nested"));
            string text = exception.ToString();
            Assert.Contains(typeof(ModuleLoadExceptionHandlerException).FullName + ": load failed", text);
            // Each section starts with its marker, then a newline, then the inner exception's own
            // ToString text.
            Assert.Contains("--- Start of primary exception ---\nSystem.InvalidOperationException: primary", text);
            Assert.Contains("--- Start of nested exception ---\nSystem.ArgumentException: nested", text);
            string empty = new ModuleLoadExceptionHandlerException("load failed", null, null).ToString();
            // With a null inner exception, the section keeps both markers with nothing but
            // newlines between them.
            Assert.Contains("--- Start of primary exception ---\n\n--- End of primary exception ---", empty);
            Assert.Contains("--- Start of nested exception ---\n\n--- End of nested exception ---", empty);

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, exception);
            stream.Position = 0;
            ModuleLoadExceptionHandlerException copy = (ModuleLoadExceptionHandlerException)formatter.Deserialize(stream);
            // The nested exception is checked on the deserialized copy, so it must be kept across
            // serialization.
            Assert.Equal("nested", copy.NestedException.Message);
        }
    }
}
