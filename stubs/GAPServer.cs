// Replacement for the gas analysis and prediction (GAP) server, namespace IXVOTEC.MSRP.GAPCommon: the contract that
// DestineFuncInterface calls, and a small server that forecasts from the measured gas values its host gives it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTEC.MSRP.GAPCommon
{
    public enum EnumGasValueType { Gas, Content }

    public enum EnumGasValueForecastMethod { LastKnown, WeightWindowAverage }

    public enum EnumGAPGasValueForecastState { Common }

    public class PointGasValueForecastInitInfo
    {
        public PointGasValueForecastInitInfo(double x, double y, int geoCellOID, EnumGasValueType gasValueType,
            EnumGasValueForecastMethod forecastMethod, EnumGAPGasValueForecastState forecastState, string coalSeamCode)
        {
            X = x; Y = y; GeoCellOID = geoCellOID; GasValueType = gasValueType;
            ForecastMethod = forecastMethod; ForecastState = forecastState; CoalSeamCode = coalSeamCode;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public int GeoCellOID { get; private set; }
        public EnumGasValueType GasValueType { get; private set; }
        public EnumGasValueForecastMethod ForecastMethod { get; private set; }
        public EnumGAPGasValueForecastState ForecastState { get; private set; }
        public string CoalSeamCode { get; private set; }
    }

    public interface IGAPServer
    {
        /// <summary>The forecast gas value at the point; 32767 when there is none.</summary>
        double ForecastPointGasValue(PointGasValueForecastInitInfo initInfo, string mineCode, string userLoginID);
    }

    public class GAPServer : IGAPServer
    {
        public const double CNoValue = 32767;

        private readonly List<MeasuredValue> m_Values = new List<MeasuredValue>();

        /// <param name="windowHalfWidth">Half the side of the square window WeightWindowAverage reads around a point.</param>
        public GAPServer(double windowHalfWidth) { WindowHalfWidth = windowHalfWidth; }

        public double WindowHalfWidth { get; private set; }

        /// <summary>A measured value; of one type in one geo cell, the one added last is the latest.</summary>
        public void AddMeasuredValue(string coalSeamCode, int geoCellOID, double x, double y, EnumGasValueType valueType, double value)
        {
            m_Values.Add(new MeasuredValue { CoalSeamCode = coalSeamCode, GeoCellOID = geoCellOID, X = x, Y = y, ValueType = valueType, Value = value });
        }

        public double ForecastPointGasValue(PointGasValueForecastInitInfo initInfo, string mineCode, string userLoginID)
        {
            IEnumerable<MeasuredValue> values = m_Values.Where(v => v.CoalSeamCode == initInfo.CoalSeamCode && v.ValueType == initInfo.GasValueType);
            if (initInfo.ForecastMethod == EnumGasValueForecastMethod.LastKnown)
            {
                MeasuredValue pLast = values.LastOrDefault(v => v.GeoCellOID == initInfo.GeoCellOID);
                return pLast == null ? CNoValue : pLast.Value;
            }

            // Inverse-distance weighted mean of the values inside the window.
            double dWeightSum = 0, dValueSum = 0;
            foreach (MeasuredValue v in values)
            {
                double dx = v.X - initInfo.X, dy = v.Y - initInfo.Y;
                if (Math.Abs(dx) > WindowHalfWidth || Math.Abs(dy) > WindowHalfWidth) continue;
                double dSquare = dx * dx + dy * dy;
                if (dSquare == 0) return v.Value;
                dWeightSum += 1 / dSquare;
                dValueSum += v.Value / dSquare;
            }
            return dWeightSum > 0 ? dValueSum / dWeightSum : CNoValue;
        }

        private class MeasuredValue
        {
            public string CoalSeamCode;
            public int GeoCellOID;
            public double X, Y;
            public EnumGasValueType ValueType;
            public double Value;
        }
    }
}
