/*
 * xUnit tests of the IApiExternal that ModesApiFactory hands out, run against the in-memory
 * ModesServer singleton. Each test adds its own objects to the shared server lists, connects
 * through Connect and compares the API's answers with those same objects, so assertions on a whole
 * list hold only while no other test fills that list. The static constructor lays down the layers
 * of both zones. Every test connects for itself because ConnectsAndDisconnects closes the
 * factory's connection and xUnit does not fix the order of tests in a class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Modes;
using Modes.BusinessLogic;
using Modes.Common;
using Modes.DataAccess;
using Modes.NetAccess;
using Modes.Structure;
using Xunit;

namespace ModesApiExternal.Tests
{
    // ModesApiFactory and the stand-in server are static for the process: all tests stay in this class.
    public class ApiExternalTests
    {
        /// <summary>
        /// The lists on this instance live for the whole test run, so data added by one test stays
        /// visible to the others.
        /// </summary>
        private static readonly ModesServer server_ = ModesServer.Instance;
        private static readonly DateTime day_ = new DateTime(2026, 3, 2);

        static ApiExternalTests()
        {
            foreach (int offset in new[] { 0, 4, 8 })
                server_.Layers.Add(new ModesLayer { SyncZone = SyncZone.FIRST, OffsetLocal = offset });
            // The SECOND zone's layers are added out of order (6, then 0) so that the layer test
            // checks the sorting.
            foreach (int offset in new[] { 6, 0 })
                server_.Layers.Add(new ModesLayer { SyncZone = SyncZone.SECOND, OffsetLocal = offset });
        }

        /// <summary>
        /// Connects with the host only and no credentials; the tests expect this to give a usable
        /// api even after an earlier CloseConnection.
        /// </summary>
        private static IApiExternal Connect()
        {
            ModesApiFactory.Initialize("localhost");
            return ModesApiFactory.GetModesApi();
        }

        private static GenObject AddObject(ModesTimeSlice slice, int idInner, VarParam param)
        {
            GenObject genObject = new GenObject { IdInner = idInner, TimeSlice = slice };
            genObject.VarParams.Add(param);
            slice.GenObjects.Add(genObject);
            return genObject;
        }

        [Fact]
        public void ConnectsAndDisconnects()
        {
            server_.Users["operator"] = "secret";

            // The stub throws ArgumentException on an empty host; the test expects the factory to
            // report not initialized and give no api rather than let the exception escape.
            ModesApiFactory.Initialize("");
            Assert.False(ModesApiFactory.IsInitilized);
            Assert.Null(ModesApiFactory.GetModesApi());

            // A wrong password is expected to leave the factory uninitialized, and the correct
            // pair on the next call to initialize it.
            ModesApiFactory.Initialize("localhost", "operator", "wrong");
            Assert.False(ModesApiFactory.IsInitilized);
            ModesApiFactory.Initialize("localhost", "operator", "secret");
            Assert.True(ModesApiFactory.IsInitilized);

            IApiExternal api = Connect();
            Assert.True(ModesApiFactory.IsInitilized && api != null);

            bool closed = false;
            api.OnClose += (s, e) => closed = true;
            // Closing is expected both to reset the factory and to raise OnClose on the api taken
            // before it.
            ModesApiFactory.CloseConnection();
            Assert.False(ModesApiFactory.IsInitilized);
            Assert.Null(ModesApiFactory.GetModesApi());
            Assert.True(closed);
        }

        [Fact]
        public void GetsTheTimeSliceOfTheZone()
        {
            ModesTimeSlice first = new ModesTimeSlice { Day = day_, SyncZone = SyncZone.FIRST };
            ModesTimeSlice second = new ModesTimeSlice { Day = day_, SyncZone = SyncZone.SECOND };
            server_.TimeSlices.AddRange(new[] { first, second });

            // The time of day does not count, because the server compares dates only; two slices
            // share the date, so only the zone can pick second.
            Assert.Same(second, Connect().GetModesTimeSlice(day_.AddHours(5), SyncZone.SECOND, TreeContent.ALL, true));
        }

        [Fact]
        public void RefreshDropsEditsOfOperativeDataOnly()
        {
            // Neither slice is added to the server, and the only difference between them is the
            // model type.
            ModesTimeSlice operative = new ModesTimeSlice { SliceModelType = ModelType.OPERTIME_DATA };
            ModesTimeSlice plan = new ModesTimeSlice { SliceModelType = ModelType.PLAN_DATA };
            VarParam operativeParam = new VarParam(2);
            VarParam planParam = new VarParam(2);
            operativeParam.EditValues[0] = 5;
            planParam.EditValues[0] = 5;
            AddObject(operative, 1, operativeParam);
            AddObject(plan, 2, planParam);

            IApiExternal api = Connect();
            // The stub server's refresh clears edits of every object it gets, so the edit that
            // survives on planParam shows the plan objects are expected not to be passed through.
            api.RefreshGenObjects(operative.GenObjects, day_, SyncZone.FIRST);
            api.RefreshGenObjects(plan.GenObjects, day_, SyncZone.FIRST);

            Assert.Empty(operativeParam.EditValues);
            Assert.Single(planParam.EditValues);
        }

        [Fact]
        public void RefreshResetsValuesToTheLayer()
        {
            ModesTimeSlice slice = new ModesTimeSlice { SliceModelType = ModelType.PLAN_DATA };
            VarParam entered = new VarParam(3);
            // For source REAL at layer 6, point 0 has entries at 0 and 4 and takes 14, point 1
            // takes 20, and point 2 exists only at layer 8, above 6, so it falls back to 0. The
            // VIRTUAL entry is ignored.
            entered.Enter(0, 0, ValueSource.VALUE_SOURCE_REAL, 10);
            entered.Enter(0, 4, ValueSource.VALUE_SOURCE_REAL, 14);
            entered.Enter(1, 0, ValueSource.VALUE_SOURCE_REAL, 20);
            entered.Enter(2, 8, ValueSource.VALUE_SOURCE_REAL, 99);
            entered.Enter(0, 6, ValueSource.VALUE_SOURCE_VIRTUAL, 60);
            // A param with no entries at all; the test expects its value 7 to stay while its edit
            // is dropped.
            VarParam empty = new VarParam(1);
            empty.Values[0] = 7;
            empty.EditValues[0] = 1;
            AddObject(slice, 1, entered);
            AddObject(slice, 2, empty);

            IApiExternal api = Connect();
            api.RefreshGenObjects(slice.GenObjects, day_, 1, 6, ModesTaskType.PLANNING, SyncZone.FIRST);

            Assert.Equal(new double[] { 14, 20, 0 }, entered.Values);
            Assert.Equal((7, 0), (empty.Values[0], empty.EditValues.Count));
            // Task and TaskSource are expected to be set on every param of the object, including
            // the one that has no entries.
            Assert.All(new[] { entered, empty }, p => Assert.Equal((ModesTaskType.PLANNING, ValueSource.VALUE_SOURCE_REAL), (p.Task, p.TaskSource)));

            // Source 0 is expected to mean VIRTUAL: point 0 finds the VIRTUAL entry at layer 6
            // (not above 6) and takes 60, and the other points have no VIRTUAL entry and give 0.
            api.RefreshGenObjects(slice.GenObjects, day_, 0, 6, ModesTaskType.PLANNING, SyncZone.FIRST);

            Assert.Equal(new double[] { 60, 0, 0 }, entered.Values);
            Assert.Equal(ValueSource.VALUE_SOURCE_VIRTUAL, entered.TaskSource);
        }

        [Fact]
        public void GetsLayersOfTheZoneAndTheCurrentOne()
        {
            IApiExternal api = Connect();

            Assert.Equal(new[] { 0, 6 }, api.GetLayersBySyncZone(SyncZone.SECOND).Select(l => l.OffsetLocal));
            // Only the date of the planning day counts, so the 03:00 part is dropped. With layers
            // starting at 00:00, 04:00 and 08:00, the last one started by 07:00 is offset 4.
            Assert.Equal(4, api.GetCurrentLayer(day_.AddHours(7), day_.AddHours(3), SyncZone.FIRST).OffsetLocal);
            // One minute before the day begins, no layer has started, so the result is null.
            Assert.Null(api.GetCurrentLayer(day_.AddMinutes(-1), day_, SyncZone.FIRST));
        }

        [Fact]
        public void GetsMaketHeadersAndEquipment()
        {
            // Headers fall one, two and three days after day_, each with its own uid.
            MaketHeader[] headers = Enumerable.Range(1, 3).Select(d => new MaketHeader { Uid = Guid.NewGuid(), Date = day_.AddDays(d) }).ToArray();
            MaketEquipment[] equipment = Enumerable.Range(1, 3).Select(n => new MaketEquipment { Mrid = Guid.NewGuid(), Name = "Eq" + n }).ToArray();
            server_.MaketHeaders.AddRange(headers);
            server_.MaketEquipment.AddRange(equipment);

            IApiExternal api = Connect();

            // The date range is inclusive at both ends, so the first two headers match; the
            // comparison is by reference, since the server hands back the stored objects.
            Assert.Equal(headers.Take(2), api.GetMaketHeaders53500(headers[0].Date, headers[1].Date));
            // The result follows the server's list order, which here matches the order of the uids
            // passed.
            Assert.Equal(new[] { headers[0], headers[2] }, api.GetMaketHeaders53500(new[] { headers[0].Uid, headers[2].Uid }));
            Assert.Equal(equipment.Skip(1), api.GetMaket53500Equipment(new[] { equipment[1].Mrid, equipment[2].Mrid }));
        }

        [Fact]
        public void GetsPlans()
        {
            GenObject station = new GenObject { IdInner = 100, GenObjType = new GenObjType { Id = 1 } };
            GenObject generator = new GenObject { IdInner = 101, Owner = station };
            GenObject single = new GenObject { IdInner = 200 };
            PlanFactorItem factor = new PlanFactorItem { Name = "P" };
            server_.PlanFactors.Add(factor);
            // Each version number equals its IdInner, so the returned number shows whose version
            // came back; the next-day version of 100 must be filtered out by date.
            foreach (int id in new[] { 100, 101, 200 })
                server_.PlanVersions.Add(new PlanInfoItem { Day = day_, IdInner = id, Version = id });
            server_.PlanVersions.Add(new PlanInfoItem { Day = day_.AddDays(1), IdInner = 100, Version = 1 });
            // Plan values of generator 101 at 10:00 (PBR) and 02:00 (FACT), plus decoys: another
            // object's PBR and a PBR on the next day.
            PlanValueItem plan = new PlanValueItem { Time = day_.AddHours(10), IdInner = 101, Type = PlanType.PBR };
            PlanValueItem fact = new PlanValueItem { Time = day_.AddHours(2), IdInner = 101, Type = PlanType.FACT };
            server_.PlanValues.AddRange(new[] { plan, fact, new PlanValueItem { Time = day_.AddHours(10), IdInner = 200, Type = PlanType.PBR },
                new PlanValueItem { Time = day_.AddDays(1), IdInner = 101, Type = PlanType.PBR } });

            IApiExternal api = Connect();

            Assert.Equal(new[] { factor }, api.GetPlanFactors());
            // The generator's versions are expected to come from its owner, the station, while an
            // object with no owner uses its own.
            Assert.Equal(new[] { 100 }, api.GetPlanVersionsByDay(day_, generator).Select(v => v.Version));
            Assert.Equal(new[] { 200 }, api.GetPlanVersionsByDay(day_, single).Select(v => v.Version));
            // Unlike versions, plan values are matched on the generator's own IdInner, with the
            // type and the date filtering out the decoys.
            Assert.Equal(new[] { plan }, api.GetPlanByDay(day_, new[] { PlanType.PBR }, new IGenObject[] { generator }));
            // Values between day_ and 12:00 are sorted by time, so fact at 02:00 comes before plan
            // at 10:00, and the next-day value falls outside the range.
            Assert.Equal(new[] { fact, plan }, api.GetPlanValuesActual(day_, day_.AddHours(12), generator));
        }

        [Fact]
        public void ForwardsServerEvents()
        {
            EventCategory category = new EventCategory { Name = "Alarm" };
            server_.EventCategories.Add(category);
            IApiExternal api = Connect();
            List<EventArgs> received = new List<EventArgs>();
            // A single local handler collects every event, so received keeps the order in which
            // the events arrived.
            void Add(object s, EventArgs e) => received.Add(e);
            api.OnData53500Modified += Add;
            api.OnNsiModified += Add;
            api.OnMaket53500Changed += Add;
            api.OnPlanDataChanged += Add;
            api.OnModesEvent += Add;

            EventArgs[] published = { new EventRefreshData53500(), new EventUpdateNsi(), new EventRefreshJournalMaket53500(), new EventPlanDataChanged(), new MEvent() };
            foreach (EventArgs e in published)
                server_.Publish(e);

            Assert.Equal(new[] { category }, api.GetEventsDefinition());
            // Each server event type is published once, and the test expects the same objects
            // forwarded in the same order.
            Assert.Equal(published, received);
        }
    }
}
