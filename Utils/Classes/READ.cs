/*
 * Builds and runs SELECT statements over OleDb with the filter values bound as parameters. Both
 * Pesquisar overloads turn their filters into matching lists of conditions and values and pass
 * them to Executar. Executar assembles the SQL text, binds the values in order and loads the
 * reader into the given DataTable. CamposPesq uses fixed positions and picks LIKE from the value
 * itself, while CamposPesq2 carries a field type and a comparison kind for each filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text;

namespace Utils.Classes
{
    /// <summary>
    /// Leitura genérica: monta o SELECT com os filtros informados (sempre como parâmetros) e
    /// preenche a tabela tipada.
    /// </summary>
    public static class READ
    {
        #region Domínios
        /// <summary>Tipo do campo pesquisado (nomes de outras versões são sinônimos).</summary>
        public enum DomTipoCampo
        {
            /// <summary>
            /// Members that share a number are the same value, so no comparison can tell Inteiro
            /// from _inteiro; only 0 and 1 exist.
            /// </summary>
            Numerico = 0, Inteiro = 0, _inteiro = 0, StringInt = 0,
            Caracter = 1, Texto = 1, String = 1
        }

        /// <summary>Tipo de comparação (nomes de outras versões são sinônimos).</summary>
        public enum DomTipoPesq
        {
            /// <summary>
            /// Zero and any value not handled by a case in Pesquisar fall into its equality branch.
            /// </summary>
            IgualA = 0, Igual = 0, _igual = 0,
            ComecaComOp = 1,
            Contem = 2, Semelhante = 2, Qualquer = 2,
            MaiorIgual = 3, MenorIgual = 4
        }
        #endregion

        #region Filtros
        /// <summary>
        /// Filtros em posições fixas: uma posição vazia é ignorada; um valor com '%' é comparado
        /// com LIKE, os demais com '='.
        /// </summary>
        public class CamposPesq
        {
            /// <summary>
            /// FieldName and FieldValue are parallel arrays of this length. Pesquisar scans every
            /// position and uses a filter only when both its name and its value are non-empty.
            /// </summary>
            public const int TotalCampos = 20;
            public string[] FieldName = new string[TotalCampos];
            public string[] FieldValue = new string[TotalCampos];
        }

        public class CampoPesq
        {
            public string NomeCampo;
            public string NomeParametro;
            public DomTipoCampo TipoCampo;
            public DomTipoPesq TipoPesquisa;
            public string ValorPesquisa;
        }

        /// <summary>Lista de filtros tipados; um valor vazio é ignorado.</summary>
        public class CamposPesq2
        {
            public CampoPesq[] ListaCampos;

            public CamposPesq2(int quantidade)
            {
                ListaCampos = new CampoPesq[quantidade];
                for (int i = 0; i < quantidade; i++)
                    ListaCampos[i] = new CampoPesq();
            }
        }
        #endregion

        #region Pesquisar
        public static void Pesquisar(DataTable tabela, string from, CamposPesq campos, string fields,
                                     string orderBy, string extraWhere, string connectionString)
        {
            List<string> condicoes = new List<string>();
            List<object> valores = new List<object>();
            for (int i = 0; i < CamposPesq.TotalCampos; i++)
            {
                if (string.IsNullOrEmpty(campos.FieldName[i]) || string.IsNullOrEmpty(campos.FieldValue[i]))
                    continue;
                // A value such as "AB%" produces "COL LIKE ?" and "AB" produces "COL = ?". The
                // value is bound exactly as given.
                condicoes.Add(campos.FieldName[i].Trim() + (campos.FieldValue[i].Contains("%") ? " LIKE ?" : " = ?"));
                valores.Add(campos.FieldValue[i]);
            }
            Executar(tabela, from, condicoes, valores, fields, orderBy, extraWhere, connectionString);
        }

        public static void Pesquisar(DataTable tabela, string from, CamposPesq2 campos, string fields,
                                     string orderBy, string extraWhere, string connectionString)
        {
            List<string> condicoes = new List<string>();
            List<object> valores = new List<object>();
            foreach (CampoPesq campo in campos.ListaCampos)
            {
                if (string.IsNullOrEmpty(campo.ValorPesquisa))
                    continue;
                object valor = campo.ValorPesquisa;
                decimal numero;
                // For Numerico fields, "12" is bound as decimal 12 when it parses in the current
                // culture. Text that doesn't parse is still bound, as a string.
                if (campo.TipoCampo == DomTipoCampo.Numerico &&
                    decimal.TryParse(campo.ValorPesquisa, NumberStyles.Number, CultureInfo.CurrentCulture, out numero))
                    valor = numero;

                switch (campo.TipoPesquisa)
                {
                    case DomTipoPesq.ComecaComOp:
                        condicoes.Add(campo.NomeCampo.Trim() + " LIKE ?");
                        // The LIKE cases rebuild the value from the original text, so even a
                        // Numerico field is compared as a string: "12" under Contem binds "%12%".
                        valor = campo.ValorPesquisa + "%";
                        break;
                    case DomTipoPesq.Contem:
                        condicoes.Add(campo.NomeCampo.Trim() + " LIKE ?");
                        valor = "%" + campo.ValorPesquisa + "%";
                        break;
                    case DomTipoPesq.MaiorIgual:
                        condicoes.Add(campo.NomeCampo.Trim() + " >= ?");
                        break;
                    case DomTipoPesq.MenorIgual:
                        condicoes.Add(campo.NomeCampo.Trim() + " <= ?");
                        break;
                    default:
                        condicoes.Add(campo.NomeCampo.Trim() + " = ?");
                        break;
                }
                // Values are added in the same order as their conditions, which OleDb needs
                // because its "?" placeholders are positional.
                valores.Add(valor);
            }
            Executar(tabela, from, condicoes, valores, fields, orderBy, extraWhere, connectionString);
        }

        /// <summary>
        /// As condições dos filtros vêm antes do extraWhere, que pode terminar em GROUP BY.
        /// </summary>
        private static void Executar(DataTable tabela, string from, List<string> condicoes, List<object> valores,
                                     string fields, string orderBy, string extraWhere, string connectionString)
        {
            // fields, from, orderBy and extraWhere go into the SQL text as given; only filter
            // values are sent as parameters.
            StringBuilder sql = new StringBuilder("SELECT " + fields + " FROM " + from);
            if (!string.IsNullOrEmpty(extraWhere))
                condicoes.Add(extraWhere);
            if (condicoes.Count > 0)
                sql.Append(" WHERE " + string.Join(" AND ", condicoes.ToArray()));
            if (!string.IsNullOrEmpty(orderBy))
                sql.Append(" ORDER BY " + orderBy);

            using (OleDbConnection cnx = new OleDbConnection(connectionString))
            using (OleDbCommand cmd = new OleDbCommand(sql.ToString(), cnx))
            {
                // OleDb ignores the parameter name and binds by position only.
                foreach (object valor in valores)
                    cmd.Parameters.AddWithValue("?", valor);
                cnx.Open();
                using (IDataReader leitor = cmd.ExecuteReader())
                    tabela.Load(leitor);
            }
        }
        #endregion
    }
}
