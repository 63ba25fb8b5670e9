// Stand-in for the Modes client library and its server: time slices, gen objects and their
// parameters, whose point values are computed from the entries the caller puts in.
using System;
using System.Collections.Generic;
using System.Linq;

using Modes.BusinessLogic;

namespace Modes.Structure
{
    public enum ModelType
    {
        OPERTIME_DATA,
        PLAN_DATA
    }

    public enum ValueSource
    {
        VALUE_SOURCE_REAL,
        VALUE_SOURCE_VIRTUAL
    }

    public interface IModesTimeSlice
    {
        ModelType SliceModelType { get; }
        IList<IGenObject> GenObjects { get; }
    }

    public class ModesTimeSlice : IModesTimeSlice
    {
        public DateTime Day { get; set; }
        public SyncZone SyncZone { get; set; }
        public ModelType SliceModelType { get; set; }
        public IList<IGenObject> GenObjects { get; } = new List<IGenObject>();
    }

    public class GenObjType
    {
        public int Id { get; set; }
    }

    public interface IGenObject
    {
        int IdInner { get; }
        GenObjType GenObjType { get; }
        IGenObject Owner { get; }
        IModesTimeSlice TimeSlice { get; }
        IList<IVarParam> VarParams { get; }

        void SetVarParametersToTask(ModesTaskType task, ValueSource source);
        void ResetValuesToLayer(int layerOffset, ValueSource source);
    }

    public class GenObject : IGenObject
    {
        public int IdInner { get; set; }
        public GenObjType GenObjType { get; set; } = new GenObjType();
        public IGenObject Owner { get; set; }
        public IModesTimeSlice TimeSlice { get; set; }
        public IList<IVarParam> VarParams { get; } = new List<IVarParam>();

        public void SetVarParametersToTask(ModesTaskType task, ValueSource source)
        {
            foreach (VarParam param in VarParams)
            {
                param.Task = task;
                param.TaskSource = source;
            }
        }

        public void ResetValuesToLayer(int layerOffset, ValueSource source)
        {
            foreach (VarParam param in VarParams)
            {
                for (int point = 0; point < param.PointCount; point++)
                    param.Values[point] = param.GetPointInfo(point, source, layerOffset).Value;
                param.ClearEditValues();
            }
        }
    }

    public class PointInfo
    {
        public int Point { get; set; }
        public bool IsRealPoint { get; set; }
        public int LayerOffset { get; set; }
        public ValueSource PointSource { get; set; }
        public double Value { get; set; }
    }

    public interface IVarParam
    {
        int PointCount { get; }

        PointInfo GetPointInfo(int pointNum, ValueSource source, int layerOffset);
        void ClearEditValues();
    }

    public class VarParam : IVarParam
    {
        private readonly List<PointInfo> entries_ = new List<PointInfo>();

        public VarParam(int pointCount)
        {
            PointCount = pointCount;
            Values = new double[pointCount];
        }

        public int PointCount { get; private set; }
        public double[] Values { get; private set; }
        public Dictionary<int, double> EditValues { get; } = new Dictionary<int, double>();
        public ModesTaskType Task { get; set; }
        public ValueSource TaskSource { get; set; }

        public void Enter(int pointNum, int layerOffset, ValueSource source, double value)
        {
            entries_.Add(new PointInfo { Point = pointNum, IsRealPoint = true, LayerOffset = layerOffset, PointSource = source, Value = value });
        }

        public PointInfo GetPointInfo(int pointNum, ValueSource source, int layerOffset)
        {
            return entries_.Where(e => e.Point == pointNum && e.PointSource == source && e.LayerOffset <= layerOffset)
                .OrderBy(e => e.LayerOffset).LastOrDefault() ?? new PointInfo { Point = pointNum };
        }

        public void ClearEditValues()
        {
            EditValues.Clear();
        }
    }
}
