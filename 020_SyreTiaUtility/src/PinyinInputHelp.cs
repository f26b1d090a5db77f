/*
 * Looks up words in a local SQLite file whose table [ci] holds each word's text, its pinyin forms,
 * its length and two ranking columns, ciSleCount and ciWeight. Every method opens its own
 * connection from the path in strConnection, runs one parameterized statement, and closes the
 * connection when the using block ends, so calls share no open state. GetStrByPinyin and
 * GetStrByHanzi return up to 100 suggestions. getSleCountByText and SetSleCountByText read and
 * write ciSleCount, which ranks those suggestions right after word length. SQLite errors are
 * caught and become an empty list, a negative code or false.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SyreTia.Utility
{
    public class PinyinInputHelp
    {
        /// <summary>
        /// File path of the database, placed after "data source=" in every connection string; it is
        /// not a full connection string.
        /// </summary>
        private string strConnection;

        /// <summary>
        /// Uses skb.db in the application base directory. If that file is absent, SQLite creates an
        /// empty one on Open, and each query then fails on the missing table and reports an empty
        /// or negative result.
        /// </summary>
        public PinyinInputHelp()
        {
            strConnection = System.AppDomain.CurrentDomain.BaseDirectory + @"skb.db";
        }
        /// <summary>
        /// str is a file path rather than a connection string, because every method prefixes it
        /// with "data source=".
        /// </summary>
        public PinyinInputHelp(string str)
        {
            strConnection = str;
        }

        /// <summary>
        /// 取符合条件的汉字
        /// </summary>
        public List<string> GetStrByPinyin(string strPin)
        {
            var returnStr = new List<string>();
            // Prefix match on either the full or the simple pinyin column: for "zh", any word
            // whose ciPinyinCompose or ciPinyinSimple starts with zh qualifies. Shorter words come
            // first, then higher ciSleCount, then higher ciWeight, then pinyin order, capped at
            // 100 rows. '%%' is two wildcards and matches like one. An empty input matches every
            // row and gives the top 100 overall; a % or _ in the input also acts as a wildcard.
            string strSql = "select distinct ciText from [ci] where ciPinyinCompose like @pin || '%%' or ciPinyinSimple like @pin || '%%' order by ciTextLength asc,ciSleCount desc,ciWeight desc,ciPinyin asc limit 100";


            using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("data source=" + strConnection))
            {
                System.Data.DataSet ds = new System.Data.DataSet();
                try
                {
                    conn.Open();

                    System.Data.SQLite.SQLiteDataAdapter adapt = new System.Data.SQLite.SQLiteDataAdapter(strSql, conn);
                    // Null is bound as the empty string, because NULL || '%%' is NULL in SQLite
                    // and LIKE NULL would match no row.
                    adapt.SelectCommand.Parameters.AddWithValue("@pin", strPin ?? string.Empty);
                    adapt.Fill(ds, "ds");
                    // Rows arrive in the SQL order, so the list order is the ranking order; null
                    // or empty texts are skipped.
                    if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (var row in ds.Tables[0].Rows.Cast<System.Data.DataRow>())
                        {
                            var ciText = row.Field<string>("ciText");
                            if (!string.IsNullOrEmpty(ciText))
                            {
                                returnStr.Add(row.Field<string>("ciText"));
                            }
                        }
                    }
                }
                catch (System.Data.SQLite.SQLiteException ex)
                {

                }
            }
            // Rows are only added after Fill succeeds, so an SQLiteException from the query leaves
            // the list empty.
            return returnStr;
        }

        /// <summary>
        /// 取符合某些字的汉字
        /// </summary>
        public List<string> GetStrByHanzi(string strHanzi)
        {
            var returnStr = new List<string>();
            // Substring match: '%' on both sides finds strHanzi anywhere in ciText, so one
            // character returns the words that contain it at any position, ranked as in
            // GetStrByPinyin.
            string strSql = "select distinct ciText from [ci] where ciText like '%' || @hanzi || '%%' order by ciTextLength asc,ciSleCount desc,ciWeight desc,ciPinyin asc limit 100";


            using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("data source=" + strConnection))
            {
                System.Data.DataSet ds = new System.Data.DataSet();
                try
                {
                    conn.Open();

                    System.Data.SQLite.SQLiteDataAdapter adapt = new System.Data.SQLite.SQLiteDataAdapter(strSql, conn);
                    adapt.SelectCommand.Parameters.AddWithValue("@hanzi", strHanzi ?? string.Empty);
                    adapt.Fill(ds, "ds");
                    if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (var row in ds.Tables[0].Rows.Cast<System.Data.DataRow>())
                        {
                            var ciText = row.Field<string>("ciText");
                            if (!string.IsNullOrEmpty(ciText))
                            {
                                returnStr.Add(row.Field<string>("ciText"));
                            }
                        }
                    }
                }
                catch (System.Data.SQLite.SQLiteException ex)
                {

                }
            }
            return returnStr;
        }

        /// <summary>
        /// 取一个词的权重
        /// </summary>
        public long getSleCountByText(string text)
        {
            // Result codes: the stored count when a row is found, -1 when no row has this text, -2
            // for null or empty text, and -3 when SQLite throws. Callers need to check for
            // negatives before reusing the value.
            long count = -1;
            if (!string.IsNullOrEmpty(text))
            {
                string SQL = "select ciSleCount  from [ci] where ciText=@text";
                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("data source=" + strConnection))
                {
                    try
                    {
                        conn.Open();
                        System.Data.SQLite.SQLiteCommand cmd = conn.CreateCommand();
                        cmd.CommandText = SQL;
                        cmd.Parameters.AddWithValue("@text", text);
                        System.Data.SQLite.SQLiteDataReader dr = cmd.ExecuteReader();
                        // Only the first matching row is read; if several rows share the text,
                        // SQLite's scan order decides which count is returned.
                        while (dr.Read())
                        {
                            count = dr.GetInt64(0);
                            break;
                        }
                        dr.Close();
                    }
                    catch (System.Data.SQLite.SQLiteException ex)
                    {
                        count = -3;
                    }
                }
            }
            else
            {
                count = -2;
            }

            return count;
        }

        /// <summary>
        /// 设置一个词的权重
        /// </summary>
        public bool SetSleCountByText(string text, long count)
        {
            bool result = false;
            // Negative counts and long.MaxValue are rejected without opening the database, and the
            // method returns false.
            if (count >= 0 && count < long.MaxValue)
            {
                string selSQL = "UPDATE [ci] SET ciSleCount=@count WHERE ciText=@text";
                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("data source=" + strConnection))
                {
                    try
                    {
                        conn.Open();
                        System.Data.Common.DbCommand cmd = conn.CreateCommand();
                        cmd.CommandText = selSQL;
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@count", count));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@text", text ?? string.Empty));
                        // Returns true only when at least one row was updated, so an unknown text
                        // yields false. Every row with this text receives the same count.
                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            result = true;
                        }
                    }
                    catch (System.Data.SQLite.SQLiteException ex)
                    {
                    }
                }
            }
            return result;
        }
    }
}
