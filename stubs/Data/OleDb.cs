// Substituto (stand-in) de System.Data.OleDb: só os membros que o projeto chama; repassa o trabalho ao
// MariaDB via MySqlConnector (lógica comum em Stubs.Data, Base.cs e SqlOracle.cs).
using Stubs.Data;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        BigInt = 20, Boolean = 11, Char = 129, Date = 7, DBDate = 133, DBTimeStamp = 135, Decimal = 14,
        Double = 5, Integer = 3, Numeric = 131, SmallInt = 2, VarChar = 200, VarWChar = 202, WChar = 130,
    }

    public sealed class OleDbConnection : ConexaoBase
    {
        public OleDbConnection() : base("") { }
        public OleDbConnection(string connectionString) : base(connectionString) { }

        public OleDbTransaction BeginTransaction() { return new OleDbTransaction(this); }
    }

    public sealed class OleDbTransaction : TransacaoBase
    {
        internal OleDbTransaction(OleDbConnection connection) : base(connection) { }

        public OleDbConnection Connection { get { return (OleDbConnection)ConexaoInterna; } }
    }

    public sealed class OleDbParameter : ParametroBase { }

    public sealed class OleDbParameterCollection : ColecaoParametrosBase<OleDbParameter> { }

    public sealed class OleDbCommand : ComandoBase<OleDbConnection, OleDbTransaction, OleDbParameterCollection>
    {
        public OleDbCommand() : base(null, null, null) { }
        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection, null) { }
        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
            : base(cmdText, connection, transaction) { }
    }
}
