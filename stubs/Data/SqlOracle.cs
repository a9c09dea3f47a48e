// Substituto (stand-in) de System.Data.OleDb / System.Data.OracleClient: adaptação do dialeto Oracle
// para o MariaDB (modo ORACLE). Converte a string de conexão Oracle na do MySqlConnector e reescreve o SQL
// (TABELA@DBLINK -> DBLINK.TABELA, :nome -> @nome) fora de literais e comentários.
using System;
using System.Data.Common;
using System.Text;
using MySqlConnector;

namespace Stubs.Data
{
    internal static class SqlOracle
    {
        /// <summary>
        /// "Provider=OraOLEDB.Oracle;Data Source=host:porta/banco;User Id=u;Password=s" (Provider ignorado,
        /// porta padrão 3306) vira a string do MySqlConnector.
        /// </summary>
        public static string ConverterConexao(string oracle)
        {
            var origem = new DbConnectionStringBuilder { ConnectionString = oracle ?? "" };

            var mysql = new MySqlConnectionStringBuilder
            {
                Port = 3306,
                SslMode = MySqlSslMode.None,
                AllowPublicKeyRetrieval = true,
                IgnoreCommandTransaction = true,
                ConvertZeroDateTime = true,
                CharacterSet = "utf8mb4",
            };

            // Only the Easy Connect form host[:port][/name] is read here. A TNS alias, which the
            // Oracle providers resolve through their own configuration, has no ':' or '/' and so
            // becomes the MariaDB server name as it stands.
            string fonte = Valor(origem, "Data Source").Trim();
            if (fonte.StartsWith("//")) fonte = fonte.Substring(2);
            int barra = fonte.IndexOf('/');
            if (barra >= 0)
            {
                mysql.Database = fonte.Substring(barra + 1);
                fonte = fonte.Substring(0, barra);
            }
            int doisPontos = fonte.IndexOf(':');
            if (doisPontos >= 0)
            {
                mysql.Port = uint.Parse(fonte.Substring(doisPontos + 1));
                fonte = fonte.Substring(0, doisPontos);
            }
            mysql.Server = fonte;
            mysql.UserID = Valor(origem, "User Id");
            mysql.Password = Valor(origem, "Password");
            return mysql.ConnectionString;
        }

        private static string Valor(DbConnectionStringBuilder b, string chave)
        {
            object v;
            return b.TryGetValue(chave, out v) && v != null ? v.ToString() : "";
        }

        /// <summary>
        /// Reescreve o SQL para o MariaDB. Fora de '...', "...", -- e /* */:
        /// IDENT@LINK -> LINK.IDENT; :nome -> @nome. Informa se há marcadores posicionais "?".
        /// </summary>
        public static string ConverterSql(string sql, out bool posicional)
        {
            posicional = false;
            var saida = new StringBuilder(sql.Length + 16);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char prox = i + 1 < sql.Length ? sql[i + 1] : '\0';
                char ant = saida.Length > 0 ? saida[saida.Length - 1] : '\0';

                if (c == '\'' || c == '"')
                {
                    // literal ou identificador entre aspas; '' (ou "") dentro é o próprio caractere
                    int fim = i + 1;
                    while (fim < sql.Length)
                    {
                        if (sql[fim] == c)
                        {
                            if (fim + 1 < sql.Length && sql[fim + 1] == c) { fim += 2; continue; }
                            break;
                        }
                        fim++;
                    }
                    fim = Math.Min(fim + 1, sql.Length);
                    saida.Append(sql, i, fim - i);
                    i = fim;
                }
                else if (c == '-' && prox == '-')
                {
                    int fim = sql.IndexOf('\n', i);
                    fim = fim < 0 ? sql.Length : fim;
                    saida.Append(sql, i, fim - i);
                    i = fim;
                }
                else if (c == '/' && prox == '*')
                {
                    int fim = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    fim = fim < 0 ? sql.Length : fim + 2;
                    saida.Append(sql, i, fim - i);
                    i = fim;
                }
                else if (c == ':' && char.IsLetter(prox) && !Identificador(ant))
                {
                    saida.Append('@');
                    i++;
                }
                else if (c == '@' && Identificador(ant) && (char.IsLetter(prox) || prox == '_'))
                {
                    // IDENT@LINK: o identificador já copiado vai para depois de "LINK."
                    int inicio = saida.Length;
                    while (inicio > 0 && Identificador(saida[inicio - 1])) inicio--;
                    string ident = saida.ToString(inicio, saida.Length - inicio);
                    int fimLink = i + 1;
                    while (fimLink < sql.Length && Identificador(sql[fimLink])) fimLink++;
                    saida.Length = inicio;
                    saida.Append(sql, i + 1, fimLink - i - 1).Append('.').Append(ident);
                    i = fimLink;
                }
                else
                {
                    if (c == '?') posicional = true;
                    saida.Append(c);
                    i++;
                }
            }
            return saida.ToString();
        }

        private static bool Identificador(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
        }
    }
}
