/*
 * Locates a dug face after one dig log. The constructor queries the face, its design tunnel and
 * the cumulative dug length up to and including that log. The geometry methods measure that length
 * along the design tunnel feature, which is looked up by OBJECTID in the given layer on each call.
 * GetDugFaceCurPos returns the point at that distance. GetDugedTunnelLine copies the tunnel
 * vertices that lie before that point and ends the line with it.
 */
using System;
using System.Data;
using System.Reflection;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 掘进日志: each log records the length dug; the face stands on its design tunnel at the sum up to this log
    /// </summary>
    public class WFPDugLogInfo
    {
        /// <summary>
        /// Stays -1 when the log is unknown or its face has no design tunnel.
        /// </summary>
        private int m_DesignTunnID = -1;
        private double m_DugedLength = 0;

        public WFPDugLogInfo(int DugLogID)
        {
            DugFaceID = "";
            // The correlated subquery sums DugLength over this face's logs whose IDs are not above
            // this one; for example, logs 3, 5 and 7 digging 4, 6 and 5 m give 10 m for log 5.
            DataTable dt = MSRPDBHelper.Query("SELECT l.DugFaceID, f.DesignTunnID, " +
                "(SELECT SUM(s.DugLength) FROM WFPDugLog s WHERE s.DugFaceID=l.DugFaceID AND s.DugLogID<=l.DugLogID) AS DugedLength " +
                "FROM WFPDugLog l LEFT JOIN WFPDugFace f ON f.DugFaceID=l.DugFaceID WHERE l.DugLogID=@DugLogID", "@DugLogID", DugLogID);
            if (dt.Rows.Count == 0) return;
            DugFaceID = dt.Rows[0]["DugFaceID"].ToString();
            if (dt.Rows[0]["DesignTunnID"] != DBNull.Value) m_DesignTunnID = Convert.ToInt32(dt.Rows[0]["DesignTunnID"]);
            m_DugedLength = Convert.ToDouble(dt.Rows[0]["DugedLength"]);
        }

        /// <summary>
        /// 掘进工作面编码, "" when the log is unknown
        /// </summary>
        public string DugFaceID { get; private set; }

        /// <summary>
        /// 本次掘进后掘进面的位置(带高程), on its design tunnel
        /// </summary>
        public IPoint GetDugFaceCurPos(IFeatureLayer pDesignTunnelLayer)
        {
            return GetDugFaceCurPos(GetDesignTunnel(pDesignTunnelLayer));
        }

        /// <summary>
        /// 设计巷道上已掘的部分, ending at the face
        /// </summary>
        public IPolyline GetDugedTunnelLine(IFeatureLayer pDesignTunnelLayer)
        {
            IPolyline pTunnel = GetDesignTunnel(pDesignTunnelLayer);
            IPointCollection pTunnelPoints = (IPointCollection)pTunnel;
            IPointCollection pDugedPoints = new PolylineClass();
            object missing = Missing.Value;
            for (int i = 0; i < pTunnelPoints.PointCount; i++)
            {
                IPoint pVertex = pTunnelPoints.get_Point(i);
                double dAlong = 0, dFrom = 0;
                bool bRightSide = false;
                pTunnel.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pVertex, false, null, ref dAlong, ref dFrom, ref bRightSide);
                // The first vertex at or past the dug length ends the copy; for example, with
                // vertices 0, 20 and 40 m along and 30 m dug, the line is 0 m, 20 m, then the face
                // point at 30 m.
                if (dAlong >= m_DugedLength) break;
                pDugedPoints.AddPoint(pVertex, ref missing, ref missing);
            }
            pDugedPoints.AddPoint(GetDugFaceCurPos(pTunnel), ref missing, ref missing);
            return (IPolyline)pDugedPoints;
        }

        private IPoint GetDugFaceCurPos(IPolyline pTunnel)
        {
            IPoint pDugFacePos = new PointClass();
            // With esriNoExtension and a distance (not ratio) measure, a dug length beyond the
            // tunnel's end gives the tunnel's end point.
            pTunnel.QueryPoint(esriSegmentExtension.esriNoExtension, m_DugedLength, false, pDugFacePos);
            return pDugFacePos;
        }

        private IPolyline GetDesignTunnel(IFeatureLayer pDesignTunnelLayer)
        {
            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = "OBJECTID=" + m_DesignTunnID;
            // Takes the first feature that the OBJECTID filter returns.
            return (IPolyline)pDesignTunnelLayer.FeatureClass.Search(pFilter, false).NextFeature().ShapeCopy;
        }
    }
}
