/*
 * Gives the tests their own OLE DB connections, built from the configured "ConnectionString" entry
 * through the types reached by the seguranca alias, so they can run single queries against the
 * database the program writes to.
 */
extern alias seguranca;
using System.Configuration;
using OleDbConnection = seguranca::System.Data.OleDb.OleDbConnection;

namespace Security.Tests
{
    /// <summary>Acesso direto ao banco, só para conferir o que o programa gravou.</summary>
    internal static class Banco
    {
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString; }
        }

        public static OleDbConnection AbrirOleDb()
        {
            OleDbConnection cnx = new OleDbConnection(ConnectionString);
            cnx.Open();
            return cnx;
        }

        /// <summary>
        /// Values are bound in the order given as positional "?" parameters, since OLE DB matches
        /// them by position. A fresh connection is opened and closed on each call, and the first
        /// column of the first row comes back, or null when there is no row.
        /// </summary>
        public static object Escalar(string sql, params object[] valores)
        {
            using (OleDbConnection cnx = AbrirOleDb())
            using (var cmd = new seguranca::System.Data.OleDb.OleDbCommand(sql, cnx))
            {
                foreach (object valor in valores)
                    cmd.Parameters.AddWithValue("?", valor);
                return cmd.ExecuteScalar();
            }
        }
    }
}
