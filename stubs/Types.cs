// Stand-in for the Modes client library and its server: the layer, plan, maket 53500 and
// event types that the server of stubs/ holds and hands out.
using System;
using System.Collections.Generic;

namespace Modes.BusinessLogic
{
    public enum LayerOffset
    {
        CLIENT
    }

    public enum ModesTaskType
    {
        OPERATIVE,
        PLANNING
    }

    public enum PlanType
    {
        FACT,
        PBR
    }

    public class ModesLayer
    {
        public SyncZone SyncZone { get; set; }
        public int OffsetLocal { get; set; }
    }

    public class PlanFactorItem
    {
        public string Name { get; set; }
    }

    public class PlanInfoItem
    {
        public DateTime Day { get; set; }
        public int IdInner { get; set; }
        public int Version { get; set; }
    }

    public class PlanValueItem
    {
        public DateTime Time { get; set; }
        public int IdInner { get; set; }
        public PlanType Type { get; set; }
        public double Value { get; set; }
    }
}

namespace Modes.Common
{
    public interface IMaketHeader
    {
        DateTime Date { get; }
    }

    public class MaketHeader : IMaketHeader
    {
        public Guid Uid { get; set; }
        public DateTime Date { get; set; }
    }

    public interface IMaketEquipment
    {
        string Name { get; }
    }

    public class MaketEquipment : IMaketEquipment
    {
        public Guid Mrid { get; set; }
        public string Name { get; set; }
    }

    public class EventCategory
    {
        public string Name { get; set; }
    }

    public interface IEventCategoryCollecton : IList<EventCategory>
    {
    }

    public class EventCategoryCollection : List<EventCategory>, IEventCategoryCollecton
    {
    }
}

namespace Modes.NetAccess
{
    public class EventRefreshData53500 : EventArgs
    {
    }

    public class EventUpdateNsi : EventArgs
    {
    }

    public class EventRefreshJournalMaket53500 : EventArgs
    {
    }

    public class EventPlanDataChanged : EventArgs
    {
    }

    public class MEvent : EventArgs
    {
    }
}
