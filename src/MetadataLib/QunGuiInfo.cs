using System;
using System.Collections.Specialized;
using System.Data;
using System.Text.RegularExpressions;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 数值指标
    /// </summary>
    public class QunGuiInfo : WFPGuiBaseInfo
    {
        /// <summary>
        /// 计算公式, e.g. "ABS(K1-K2)*2"
        /// </summary>
        public string CalcExpression { get; set; }
        /// <summary>
        /// 公式参数指标, comma separated; FUNC(Name) takes an aggregate of that indicator, e.g. "K1,MAX(Q)"
        /// </summary>
        public string CalcExpressionPararmGuis { get; set; }
        public EnumGuiValueOuterRefType OuterRefType { get; set; }
        /// <summary>
        /// 外部引用的字段或指标英文名
        /// </summary>
        public string OuterRefFieldOrGui { get; set; }

        /// <summary>
        /// 公式参数: key = 参数指标英文名, value = "" or the aggregate (MAX, MIN, SUM, AVG, STDEV) it is written with
        /// </summary>
        public static NameValueCollection GetParamConvertFuncSet(QunGuiInfo CurQunGuiInfo)
        {
            NameValueCollection ParamConvertSet = new NameValueCollection();
            foreach (string strItem in CurQunGuiInfo.CalcExpressionPararmGuis.Split(','))
            {
                string strParam = strItem.Trim();
                Match m = Regex.Match(strParam, @"^(\w+)\((\w+)\)$");
                if (m.Success) ParamConvertSet.Add(m.Groups[2].Value, m.Groups[1].Value);
                else if (strParam != "") ParamConvertSet.Add(strParam, "");
            }
            return ParamConvertSet;
        }

        /// <summary>
        /// DataTable表达式没有ABS: ABS(x) becomes IIF((x)<0,-(x),(x)), nested ones too
        /// </summary>
        public static string ReplaceABSToIIF(string Expression)
        {
            while (true)
            {
                // The last ABS( holds no other ABS in its argument.
                MatchCollection matches = Regex.Matches(Expression, @"\bABS\s*\(", RegexOptions.IgnoreCase);
                if (matches.Count == 0) return Expression;
                Match m = matches[matches.Count - 1];
                int nEnd = m.Index + m.Length, nDepth = 1;
                for (; nEnd < Expression.Length && nDepth > 0; nEnd++)
                {
                    if (Expression[nEnd] == '(') nDepth++;
                    else if (Expression[nEnd] == ')') nDepth--;
                }
                if (nDepth > 0) return Expression;
                string strArg = "(" + Expression.Substring(m.Index + m.Length, nEnd - 1 - m.Index - m.Length) + ")";
                Expression = Expression.Substring(0, m.Index) + "IIF(" + strArg + "<0,-" + strArg + "," + strArg + ")" + Expression.Substring(nEnd);
            }
        }

        /// <summary>
        /// 用DataTable计算表达式的数值; NaN when it cannot be evaluated
        /// </summary>
        public static double EvalNumericByDataTable(string Expression)
        {
            try
            {
                object Result = new DataTable().Compute(Expression, "");
                return Result == DBNull.Value ? double.NaN : Convert.ToDouble(Result);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
