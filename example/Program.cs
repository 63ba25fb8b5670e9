/*
 * Builds one consistent data set in the ModesServer singleton, logs in through ModesApiFactory
 * with the user it registered, then calls the IApiExternal once per job and prints each answer.
 * The order matters: everything the API reads must already be in the server's lists, the
 * credentials must match the Users entry, and the handlers must be attached before Publish and
 * CloseConnection so that the last two lines print the forwarded MEvent and the close notice.
 * Refresh results are read back from the power object, since the tests expect the refresh calls to
 * change the objects passed in.
 */
using System;
using System.Linq;

using Modes;
using Modes.BusinessLogic;
using Modes.Common;
using Modes.DataAccess;
using Modes.NetAccess;
using Modes.Structure;
using ModesApiExternal;

namespace Example
{
    /// <summary>
    /// Fills the stand-in Modes server of stubs/, calls each job of the library once and prints what came back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Every dated item uses this day because the server matches slices, plan versions and
            // plan-by-day values on the date part only.
            DateTime day = new DateTime(2026, 12, 10);
            ModesServer server = ModesServer.Instance;
            // The Initialize call below must pass this same pair; the tests expect a wrong
            // password to leave the factory uninitialized.
            server.Users["operator"] = "secret";

            // OPERTIME_DATA matters here, because the tests expect the three-argument refresh to
            // clear edits only in operative slices.
            ModesTimeSlice slice = new ModesTimeSlice { Day = day, SyncZone = SyncZone.FIRST, SliceModelType = ModelType.OPERTIME_DATA };
            // The generator's Owner is the station, so the tests expect GetPlanVersionsByDay for
            // the generator to return the station's version, 3.
            GenObject station = new GenObject { IdInner = 100, GenObjType = new GenObjType { Id = 1 }, TimeSlice = slice };
            GenObject generator = new GenObject { IdInner = 101, Owner = station, TimeSlice = slice };
            // Three points with one entry per point and layer offset. A reset to layer 6 takes,
            // for each point, the REAL entry with the largest offset not above 6: point 0 gives
            // 120, point 1 gives 135 (layer 4 beats layer 0), and point 2 has no entry and gives
            // 0.
            VarParam power = new VarParam(3);
            power.Enter(0, 0, ValueSource.VALUE_SOURCE_REAL, 120);
            power.Enter(1, 0, ValueSource.VALUE_SOURCE_REAL, 130);
            power.Enter(1, 4, ValueSource.VALUE_SOURCE_REAL, 135);
            // An unsaved edit gives the first refresh something to drop, so that line prints 0
            // edit values left.
            power.EditValues[2] = 140;
            generator.VarParams.Add(power);
            slice.GenObjects.Add(station);
            slice.GenObjects.Add(generator);
            server.TimeSlices.Add(slice);
            // Layers start 0, 4 and 8 hours after the start of the day; the current layer at 05:00
            // is the last one begun by then, offset 4.
            foreach (int offset in new[] { 0, 4, 8 })
                server.Layers.Add(new ModesLayer { SyncZone = SyncZone.FIRST, OffsetLocal = offset });

            server.PlanFactors.Add(new PlanFactorItem { Name = "P" });
            server.PlanVersions.Add(new PlanInfoItem { Day = day, IdInner = 100, Version = 3 });
            // Both values have the same time. GetPlanByDay with PBR returns only 250, while
            // GetPlanValuesActual returns both, and the server's stable sort by time keeps them in
            // insertion order.
            server.PlanValues.Add(new PlanValueItem { Time = day.AddHours(1), IdInner = 100, Type = PlanType.PBR, Value = 250 });
            server.PlanValues.Add(new PlanValueItem { Time = day.AddHours(1), IdInner = 100, Type = PlanType.FACT, Value = 245 });
            Guid[] makets = { Guid.NewGuid(), Guid.NewGuid() };
            // The headers fall on the day and the next day: the inclusive range from day to day
            // yields 1 header, and the uid lookup yields both.
            server.MaketHeaders.Add(new MaketHeader { Uid = makets[0], Date = day });
            server.MaketHeaders.Add(new MaketHeader { Uid = makets[1], Date = day.AddDays(1) });
            server.MaketEquipment.Add(new MaketEquipment { Mrid = Guid.NewGuid(), Name = "Block 1" });
            server.MaketEquipment.Add(new MaketEquipment { Mrid = Guid.NewGuid(), Name = "Block 2" });
            server.EventCategories.Add(new EventCategory { Name = "Alarm" });

            ModesApiFactory.Initialize("localhost", "operator", "secret");
            IApiExternal api = ModesApiFactory.GetModesApi();
            Console.WriteLine("Connected: " + ModesApiFactory.IsInitilized);
            // One handler serves every event and is attached before anything is published or
            // closed.
            api.OnData53500Modified += PrintEvent;
            api.OnNsiModified += PrintEvent;
            api.OnMaket53500Changed += PrintEvent;
            api.OnPlanDataChanged += PrintEvent;
            api.OnModesEvent += PrintEvent;
            api.OnClose += PrintEvent;

            IModesTimeSlice timeSlice = api.GetModesTimeSlice(day, SyncZone.FIRST, TreeContent.ALL, true);
            Console.WriteLine("Time slice: " + string.Join(", ", timeSlice.GenObjects.Select(o => o.IdInner)));
            api.RefreshGenObjects(timeSlice.GenObjects, day, SyncZone.FIRST);
            Console.WriteLine("Refresh: edit values left " + power.EditValues.Count);
            // Source 1 and layer 6; the tests expect source 1 to mean VALUE_SOURCE_REAL, so
            // power.Values becomes 120, 135, 0.
            api.RefreshGenObjects(timeSlice.GenObjects, day, 1, 6, ModesTaskType.PLANNING, SyncZone.FIRST);
            Console.WriteLine("Refresh to layer 6: values " + string.Join(", ", power.Values));
            Console.WriteLine("Layers: " + string.Join(", ", api.GetLayersBySyncZone(SyncZone.FIRST).Select(l => l.OffsetLocal)));
            // GetCurrentLayer gives null before the first layer starts, and reading OffsetLocal
            // would then throw; 05:00 falls after offset 0, so a layer is found.
            Console.WriteLine("Current layer at 05:00: " + api.GetCurrentLayer(day.AddHours(5), day, SyncZone.FIRST).OffsetLocal);
            Console.WriteLine("Makets by dates: " + api.GetMaketHeaders53500(day, day).Count);
            Console.WriteLine("Makets by uids: " + string.Join(", ", api.GetMaketHeaders53500(makets).Select(h => h.Date.ToShortDateString())));
            Console.WriteLine("Equipment: " + string.Join(", ", api.GetMaket53500Equipment(server.MaketEquipment.Select(e => e.Mrid).ToList()).Select(e => e.Name)));
            Console.WriteLine("Plan factors: " + string.Join(", ", api.GetPlanFactors().Select(f => f.Name)));
            Console.WriteLine("Plan versions of the station: " + string.Join(", ", api.GetPlanVersionsByDay(day, generator).Select(v => v.Version)));
            Console.WriteLine("Plan by day: " + string.Join(", ", api.GetPlanByDay(day, new[] { PlanType.PBR }, new IGenObject[] { station }).Select(v => v.Value)));
            Console.WriteLine("Values actual: " + string.Join(", ", api.GetPlanValuesActual(day, day.AddDays(1), station).Select(v => v.Type + " " + v.Value)));
            Console.WriteLine("Event categories: " + string.Join(", ", api.GetEventsDefinition().Select(c => c.Name)));

            // The server raises OnServiceEvent for an MEvent, which the tests expect to reach
            // OnModesEvent, so this prints MEvent.
            server.Publish(new MEvent());
            ModesApiFactory.CloseConnection();
        }

        private static void PrintEvent(object sender, EventArgs e)
        {
            // The stub raises OnClose with EventArgs.Empty, so this reference comparison tells the
            // close notice apart from the typed server events.
            Console.WriteLine("Event: " + (e == EventArgs.Empty ? "OnClose" : e.GetType().Name));
        }
    }
}
