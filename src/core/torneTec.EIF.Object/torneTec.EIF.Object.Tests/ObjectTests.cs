/*
 * xUnit tests for torneTec.EIF.Object. Each test registers its types through Objects.Import,
 * mostly backed by Probe, then checks creation, compositions, singletons, configuration delivery
 * and location paths. Probe's InitCount and Received are read through dynamic. The registrations
 * are static and kept across tests, so each test uses its own type-name prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace torneTec.EIF.Tests
{
    public class ObjectTests
    {
        [Fact]
        public void CreateObjectMakesMultipleAnewAndSingletonOnceAndCallsInitHook()
        {
            Objects.Import(Objects.ObjectType("T.Multi") + Objects.ObjectType("T.Single", "CreateType=\"Singleton\""));

            IFObject multi = Object.CreateObject<IFObject>("T.Multi");
            Assert.NotSame(multi, Object.CreateObject<IFObject>("T.Multi"));
            IFObject single = Object.CreateObject<IFObject>("T.Single");
            Assert.Same(single, Object.CreateObject<IFObject>("T.Single"));
            Assert.Equal("T.Single", single.GetObjType());
            // Two CreateObject calls on the singleton still give an InitCount of 1, so the hook is
            // expected to run only on the first creation.
            Assert.Equal(1, ((dynamic)single).InitCount);
        }

        [Fact]
        public void CreateObjectNamesTheObjectAndGivesNullForAnUnknownType()
        {
            Objects.Import(Objects.ObjectType("N.Named"));

            Assert.Equal("alice", Object.CreateObject<IFObject>("alice", "N.Named").GetObjName());
            Assert.Null(Object.CreateObject<IFObject>("N.Unknown"));
            // Both overloads, with and without a name, are expected to give null rather than throw
            // for an unregistered type.
            Assert.Null(Object.CreateObject<IFObject>("bob", "N.Unknown"));
        }

        [Fact]
        public void CompositionReachesItsChildrenAndSkipsAChildOfUnknownType()
        {
            // Console output is captured so the skip message can be checked. The finally block
            // restores stdout even if Import throws.
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                Objects.Import(Objects.ObjectType("C.Front") + Objects.ObjectType("C.Back")
                    + "<ObjectComposition><Type>C.Car</Type>"
                    + "<Child><Name>front</Name><Type>C.Front</Type></Child>"
                    + "<Child><Name>ghost</Name><Type>C.Ghost</Type></Child>"
                    + "<Child><Name>back</Name><Type>C.Back</Type></Child></ObjectComposition>");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Object car = Object.CreateObject<Object>("C.Car");
            // The unknown C.Ghost child is dropped, and the remaining children keep their declared
            // order.
            Assert.Equal(new List<string> { "front", "back" }, car.GetChildNames());
            Assert.Equal("C.Front", car.GetInterface<IFObject>("front").GetObjType());
            Assert.Equal("C.Back", Object.GetInterface<IFObject>(car, "back").GetObjType());
            Assert.Null(car.GetInterface<IFObject>("ghost"));
            Assert.Contains("[Error:] torneTec.EIF.Object: For Object 'C.Car' skipped not available child object 'C.Ghost'", console.ToString());

            // A parent without IFInterfaceGetter is passed over: the object answers for itself.
            Object plain = new Object("C.Plain", new object());
            Assert.Empty(Object.GetChildNames(plain));
            Assert.Null(Object.GetInterface<IFObject>(plain, "front"));
            // Without a child name the object itself is returned.
            Assert.Same(plain, Object.GetInterface<IFObject>(plain));
        }

        [Fact]
        public void CompositionGivesTheSameObjectForTheSameChildName()
        {
            Objects.Import(Objects.ObjectType("K.Wheel")
                + "<ObjectComposition><Type>K.Car</Type>"
                + "<Child><Name>left</Name><Type>K.Wheel</Type></Child>"
                + "<Child><Name>right</Name><Type>K.Wheel</Type></Child></ObjectComposition>");

            Object car = Object.CreateObject<Object>("K.Car");
            IFObject left = car.GetInterface<IFObject>("left");

            // Both children have type K.Wheel, which has no CreateType attribute. Each name still
            // keeps its own instance, so asking for "left" again gives the same object while
            // "right" gives another one.
            Assert.Same(left, car.GetInterface<IFObject>("left"));
            Assert.NotSame(left, car.GetInterface<IFObject>("right"));
        }

        [Fact]
        public void LoadPreloadObjectsCreatesPreTypesOnly()
        {
            Objects.Import(Objects.ObjectType("P.Pre", "CreateType=\"Singleton\" LoadType=\"Pre\"")
                + Objects.ObjectType("P.Post", "CreateType=\"Singleton\""));

            // Only LoadType="Pre" types are created here. P.Post is not yet created, so GetObject
            // gives null for it.
            Object.LoadPreloadObjects();

            Object any = new Object("any");
            Assert.Equal(1, any.GetObject<dynamic>("P.Pre").InitCount);
            Assert.Null(any.GetObject<IFObject>("P.Post"));
        }

        [Fact]
        public void GetObjectReturnsTheCreatedSingletonsInstance()
        {
            Objects.Import(Objects.ObjectType("G.Single", "CreateType=\"Singleton\""));

            IFObject single = Object.CreateObject<IFObject>("G.Single");

            // GetObject on any Object finds a singleton that CreateObject has already made.
            Assert.Same(single, new Object("any").GetObject<IFObject>("G.Single"));
        }

        [Fact]
        public void RegisteredSlaveObjectIsReachedByItsName()
        {
            Objects.Import(Objects.ObjectType("R.Helper"));
            Object holder = new Object("R.Holder");

            holder.RegisterSlaveObject("helper", Object.CreateObject<Object>("R.Helper"));

            Assert.Equal("R.Helper", holder.GetInterface<IFObject>("helper").GetObjType());
        }

        [Fact]
        public void ObjectConfigReachesEveryCreatedObjectOnce()
        {
            // The duplicate a.xml is expected to arrive only once. Each of the three greeters,
            // including the one made as Desk's child, should receive a.xml and b.xml and run its
            // init hook once.
            Objects.Import(Objects.ObjectType("F.Greeter")
                + "<ObjectComposition><Type>F.Desk</Type><Child><Name>front</Name><Type>F.Greeter</Type></Child></ObjectComposition>"
                + "<ObjectConfig><Type>F.Greeter</Type><Location>a.xml</Location><Location>b.xml</Location><Location>a.xml</Location></ObjectConfig>");

            List<IFObject> greeters = new List<IFObject>
            {
                Object.CreateObject<IFObject>("F.Greeter"),
                Object.CreateObject<IFObject>("F.Greeter"),
                Object.CreateObject<Object>("F.Desk").GetInterface<IFObject>("front")
            };

            foreach (dynamic greeter in greeters)
            {
                Assert.Equal(new List<string> { "a.xml", "b.xml" }, greeter.Received);
                Assert.Equal(1, greeter.InitCount);
            }
        }

        [Fact]
        public void ObjectConfigHandsACreatedSingletonItsNewLocations()
        {
            Objects.Import(Objects.ObjectType("S.Greeter", "CreateType=\"Singleton\""));
            dynamic greeter = Object.CreateObject<IFObject>("S.Greeter");

            // The singleton exists before any config is imported. The first import delivers a, b.
            // The second delivers only c, because b was already sent. The S.Unknown entry is
            // expected to be ignored without failing.
            Objects.Import("<ObjectConfig><Type>S.Greeter</Type><Location>a.xml</Location><Location>b.xml</Location></ObjectConfig>");
            Objects.Import("<ObjectConfig><Type>S.Greeter</Type><Location>b.xml</Location><Location>c.xml</Location></ObjectConfig>"
                + "<ObjectConfig><Type>S.Unknown</Type><Location>d.xml</Location></ObjectConfig>");

            Assert.Equal(new List<string> { "a.xml", "b.xml", "c.xml" }, greeter.Received);
        }

        [Fact]
        public void LoadInterfaceMakesTheClassOfAListedInterface()
        {
            Objects.Import(Objects.ObjectType("L.Loadable", "", "torneTec.EIF.Tests.Loadable", "<Interface>torneTec.EIF.Tests.ILoadable</Interface>"));
            Object any = new Object("any");

            Object loaded = any.LoadInterface("L.Loadable", "torneTec.EIF.Tests.ILoadable");

            Assert.Equal("torneTec.EIF.Tests.Loadable", loaded.GetType().FullName);
            Assert.Equal("L.Loadable", loaded.type);
            // The call gives null when the interface is not listed for the type, and when the type
            // is unknown.
            Assert.Null(any.LoadInterface("L.Loadable", "torneTec.EIF.IFObject"));
            Assert.Null(any.LoadInterface("L.Unknown", "torneTec.EIF.Tests.ILoadable"));
        }

        [Fact]
        public void GetFilePathFromLocationCutsTheFileScheme()
        {
            Assert.Equal("/opt/a.dll", Object.GetFilePathFromLocation("file:///opt/a.dll"));
            Assert.Equal("/opt/a.dll", Object.GetFilePathFromLocation("/opt/a.dll"));
            Assert.Null(Object.GetFilePathFromLocation(null));
        }

        [Fact]
        public void RelativeLocationsResolveToTheProgramsFolder()
        {
            string expected = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "plugin.dll");

            Assert.Equal(expected, Object.GetFilePathFromLocation("file://.\\plugin.dll"));
            Assert.Equal(expected, Object.GetFilePathFromLocation(".\\plugin.dll"));
        }
    }
}
