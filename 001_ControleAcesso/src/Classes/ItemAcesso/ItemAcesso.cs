/*
 * Reads and writes access items (ITEMACESSO rows joined to their MODULO row) for an ASP.NET
 * access-control screen. Each query method fills a typed DataTable through READ.Pesquisar. It
 * passes optional search criteria, a select list, an ORDER BY, a fixed join filter and the
 * ConnectionString connection string. The GetLista methods turn those tables into drop-down
 * ListItem arrays through Utilitarios.MontaListaDropDown, with IDITEMACESSO as value and DESCRICAO
 * as text, and several queries differ only in the TIPOOBJ value they fix (0, 1, 2 or 3). Excluir
 * and Salvar open their own OleDb connection, set audit parameters on it, write one row inside a
 * transaction and report failures through Utilitarios.Alerta instead of throwing;
 * AtualizarBotoesAplicacao caches a module's active buttons in application state.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Utils.Classes;
using ControleAcesso.Classes.Auditoria;
using ControleAcesso.Classes.Menu;
using DevExpress.Web.ASPxGridView;

namespace ControleAcesso.Classes.ItemAcesso
{
    /// <summary>
    /// Has no fields, so each call builds its own search criteria, tables and connections and
    /// nothing is shared between calls except the BOTOES application entry.
    /// </summary>
    public class ITEMACESSO
    {
        /// <summary>
        /// Searches access items by up to nine optional criteria and returns them with their module
        /// description. Callers in this class pass null for the criteria they leave unset and
        /// strings for the rest, even numeric ones such as situacao "1". Each criterion carries a
        /// column, a parameter name, a numeric or text type and an equals or contains match.
        /// </summary>
        public DsITEMACESSO.ITEMACESSODataTable GetItemAcesso(String idItemAcesso, String descricao, 
                                                              String situacao, String idPermissaoPai, String url,
                                                              String idModulo, String tipoObj, String nomeObj,
                                                              String exibeMenu)
        {
            DsITEMACESSO.ITEMACESSODataTable DtItemAcesso;

            try
            {
                DtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();

                // Nine slots, one per argument. Every index used below must stay under this count,
                // so adding a criterion means raising the 9 as well.
                READ.CamposPesq2 campos = new READ.CamposPesq2(9);
                
                campos.ListaCampos[0].NomeCampo = "I.IDITEMACESSO";
                campos.ListaCampos[0].NomeParametro = "IDITEMACESSO";
                campos.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[0].ValorPesquisa = idItemAcesso;

                // The text columns DESCRICAO, URL and NOMEOBJ use a contains match, so part of a
                // description finds the item; the numeric columns use exact equality.
                campos.ListaCampos[1].NomeCampo = "I.DESCRICAO";
                campos.ListaCampos[1].NomeParametro = "DESCRICAO";
                campos.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.Contem;
                campos.ListaCampos[1].ValorPesquisa = descricao;

                campos.ListaCampos[2].NomeCampo = "I.SITUACAO";
                campos.ListaCampos[2].NomeParametro = "SITUACAO";
                campos.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[2].ValorPesquisa = situacao;

                campos.ListaCampos[3].NomeCampo = "I.IDPERMISSAOPAI";
                campos.ListaCampos[3].NomeParametro = "IDPERMISSAOPAI";
                campos.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[3].ValorPesquisa = idPermissaoPai;

                campos.ListaCampos[4].NomeCampo = "I.URL";
                campos.ListaCampos[4].NomeParametro = "URL";
                campos.ListaCampos[4].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq.Contem;
                campos.ListaCampos[4].ValorPesquisa = url;

                campos.ListaCampos[5].NomeCampo = "I.IDMODULO";
                campos.ListaCampos[5].NomeParametro = "IDMODULO";
                campos.ListaCampos[5].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[5].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[5].ValorPesquisa = idModulo;

                campos.ListaCampos[6].NomeCampo = "I.TIPOOBJ";
                campos.ListaCampos[6].NomeParametro = "TIPOOBJ";
                campos.ListaCampos[6].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[6].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[6].ValorPesquisa = tipoObj;

                campos.ListaCampos[7].NomeCampo = "I.NOMEOBJ";
                campos.ListaCampos[7].NomeParametro = "NOMEOBJ";
                campos.ListaCampos[7].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[7].TipoPesquisa = READ.DomTipoPesq.Contem;
                campos.ListaCampos[7].ValorPesquisa = nomeObj;

                campos.ListaCampos[8].NomeCampo = "I.EXIBEMENU";
                campos.ListaCampos[8].NomeParametro = "EXIBEMENU";
                campos.ListaCampos[8].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[8].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[8].ValorPesquisa = exibeMenu;

                System.Text.StringBuilder Fields = new System.Text.StringBuilder();

                // The select list feeds the ITEMACESSODataTable columns. SITUACAODESC turns
                // SITUACAO into a label: 0 gives 'Inativo' and any other value, for example 1 or
                // 2, gives 'Ativo'. TIPOOBJDESC comes from the database function
                // GETTIPOOBJITEMACESSO.
                Fields.Append(@"I.IDITEMACESSO, I.DESCRICAO, I.SEQUENCIA, 
                    I.SITUACAO, I.IDPERMISSAOPAI, I.URL, 
                    I.EXIBEMENU, I.IDMODULO, TIPOOBJ, NOMEOBJ, IMAGEMATIVA, IMAGEMDESAT, IMAGEMHOVER, GETTIPOOBJITEMACESSO(TIPOOBJ) AS TIPOOBJDESC,
                    CASE WHEN I.SITUACAO = 0 THEN 'Inativo' ELSE 'Ativo' END AS SITUACAODESC, 
                    M.DESCRICAO AS DESCRICAOMODULO ");

                // The join through IDMODULO sits in the WHERE filter, so an item with no matching
                // module row is not returned. Rows are ordered by module description, then
                // IDPERMISSAOPAI descending, then SEQUENCIA.
                READ.Pesquisar(DtItemAcesso, "ITEMACESSO I, MODULO M",
                     campos, Fields.ToString(), 
                     "M.DESCRICAO, I.IDPERMISSAOPAI DESC, I.SEQUENCIA", 
                     "I.IDMODULO = M.IDMODULO",
                     System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return DtItemAcesso;
            }
            catch (Exception EX)
            {
                // Rethrows as a plain Exception carrying only the original message, so callers
                // cannot catch by the original exception type.
                throw new Exception(EX.Message);
            }
        }

        /// <summary>
        /// Lists candidate parent items of one module. Only rows with no URL and TIPOOBJ 0 pass the
        /// fixed filter, and they come back with the same columns and order as in GetItemAcesso.
        /// </summary>
        public DsITEMACESSO.ITEMACESSODataTable GetItemAcessoPai(String idModulo)
        {
            DsITEMACESSO.ITEMACESSODataTable DtItemAcessoPai;

            try
            {
                DtItemAcessoPai = new DsITEMACESSO.ITEMACESSODataTable();

                READ.CamposPesq2 campos = new READ.CamposPesq2(1);

                campos.ListaCampos[0].NomeCampo = "I.IDMODULO";
                campos.ListaCampos[0].NomeParametro = "IDMODULO";
                campos.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[0].ValorPesquisa = idModulo;

                System.Text.StringBuilder Fields = new System.Text.StringBuilder();
                System.Text.StringBuilder Filter = new System.Text.StringBuilder();

                Fields.Append(@"I.IDITEMACESSO, I.DESCRICAO, I.SEQUENCIA, I.SITUACAO, 
                                    I.IDPERMISSAOPAI, I.URL, I.EXIBEMENU, I.IDMODULO, 
                                    TIPOOBJ, NOMEOBJ, IMAGEMATIVA, IMAGEMDESAT, IMAGEMHOVER, GETTIPOOBJITEMACESSO(TIPOOBJ) AS TIPOOBJDESC,
                                    CASE WHEN I.SITUACAO = 0 THEN 'Inativo' ELSE 'Ativo' END 
                                    AS SITUACAODESC, 
                                    M.DESCRICAO AS DESCRICAOMODULO");

                // These conditions are fixed text and apply whatever idModulo is passed.
                Filter.Append(@"I.IDMODULO = M.IDMODULO AND I.URL IS NULL AND I.TIPOOBJ = 0");

                READ.Pesquisar(DtItemAcessoPai, "ITEMACESSO I, MODULO M", campos, Fields.ToString(),
                     "M.DESCRICAO, I.IDPERMISSAOPAI DESC, I.SEQUENCIA",
                     Filter.ToString(), 
                     System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return DtItemAcessoPai;
            }
            catch (Exception EX)
            {
                throw new Exception(EX.Message);
            }
        }

        /// <summary>
        /// Drop-down form of GetItemAcessoPai; the empty table created first is replaced by the
        /// query result.
        /// </summary>
        public ListItem[] GetListaItemAcessoPai(String idModulo)
        {
            DsITEMACESSO.ITEMACESSODataTable dtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();

            dtItemAcesso = GetItemAcessoPai(idModulo);

            return Utilitarios.MontaListaDropDown(dtItemAcesso, "IDITEMACESSO", "DESCRICAO");
        }

        /// <summary>
        /// Drop-down of the module's items whose SITUACAO is 1. idModulo reaches the IDMODULO
        /// criterion as the text produced by ToString.
        /// </summary>
        public ListItem[] GetListaItemAcessoAtivos(Nullable<Decimal> idModulo)
        {
            DsITEMACESSO.ITEMACESSODataTable dtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();

            dtItemAcesso = GetItemAcesso(null, null, "1", null, null, idModulo.ToString(), null, null, null);

            return Utilitarios.MontaListaDropDown(dtItemAcesso, "IDITEMACESSO", "DESCRICAO");
        }

        /// <summary>
        /// Builds one drop-down from two queries on the module's active items: the TIPOOBJ 0
        /// entries come first, then the TIPOOBJ 1 entries, each group in its query's order.
        /// </summary>
        public ListItem[] GetListaItemMenu(Nullable<Decimal> idModulo)
        {
            DsITEMACESSO.ITEMACESSODataTable dtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();
            // Itens de Acesso Ativos
            dtItemAcesso = GetItemAcesso(null, null, "1", null, null, idModulo.ToString(), "0", null, null);

            ListItem[] ListaItemAcessoMenu = Utilitarios.MontaListaDropDown(dtItemAcesso, "IDITEMACESSO", "DESCRICAO");

            dtItemAcesso = GetItemAcesso(null, null, "1", null, null, idModulo.ToString(), "1", null, null);

            ListItem[] ListaItemAcessoPagina = Utilitarios.MontaListaDropDown(dtItemAcesso, "IDITEMACESSO", "DESCRICAO");

            // The first entry of the TIPOOBJ 1 list is not copied, so the size adds that list's
            // length minus one. For example, 4 and 3 entries give 4 + 2 = 6 slots: the first list
            // fills 0 to 3 and entries 1 and 2 of the second list fill 4 and 5. This sizing needs
            // the second list to hold at least one entry.
            ListItem[] ListaFinal = new ListItem[ListaItemAcessoMenu.Length + (ListaItemAcessoPagina.Length - 1)];

            if (ListaItemAcessoMenu.Length > 0)
            {
                ListaItemAcessoMenu.CopyTo(ListaFinal, 0);
            }

            if (ListaItemAcessoPagina.Length > 0)
            {
                // Copies Length - 1 entries starting at source index 1, placing them directly
                // after the first list.
                Array.Copy(ListaItemAcessoPagina, 1, ListaFinal, ListaItemAcessoMenu.Length, ListaItemAcessoPagina.Length - 1);
            }

            return ListaFinal;
        }

        /// <summary>
        /// Returns a module's items of one TIPOOBJ in the CarregaMenu shape, which also carries
        /// permission columns and the module's SIGLA and DESCRICAO. GetOperacaoRestritaByModulo and
        /// GetBotoesByModulo call it with TIPOOBJ 3 and 2.
        /// </summary>
        public DsMENU.CarregaMenuDataTable GetItemAcessoByModulo(String idModulo, String TipoObj)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu;

            try
            {
                dtCarregaMenu = new DsMENU.CarregaMenuDataTable();

                READ.CamposPesq2 campos = new READ.CamposPesq2(2);

                campos.ListaCampos[0].NomeCampo = "MD.IDMODULO";
                campos.ListaCampos[0].NomeParametro = "IDMODULO";
                campos.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[0].ValorPesquisa = idModulo;

                campos.ListaCampos[1].NomeCampo = "IA.TIPOOBJ";
                campos.ListaCampos[1].NomeParametro = "TIPOOBJ";
                campos.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[1].ValorPesquisa = TipoObj;

                System.Text.StringBuilder Fields = new System.Text.StringBuilder();
                System.Text.StringBuilder Filter = new System.Text.StringBuilder();

                // PERMITEVIS, PERMITEINC, PERMITEALT and PERMITEEXC are the constant 0 on every
                // row. The module columns go through MAX because the query groups by item columns
                // only.
                Fields.Append(@"IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, IA.URL, IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ, IA.IMAGEMATIVA, IA.IMAGEMDESAT, IA.IMAGEMHOVER, 0 PERMITEVIS, 0 PERMITEINC, 0 PERMITEALT, 0 PERMITEEXC, MAX(MD.SIGLA) as SIGLAMODULO, MAX(MD.DESCRICAO) as DESCMODULO ");

                // The GROUP BY clause travels inside the filter text, after the join condition. It
                // lists every selected IA column, so an IA column added to the select list must be
                // added here too.
                Filter.Append(@"MD.IDMODULO = IA.IDMODULO
                        GROUP BY IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, IA.URL, IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ, IA.IMAGEMATIVA, IA.IMAGEMDESAT, IA.IMAGEMHOVER");


                // Rows are ordered by IDPERMISSAOPAI descending, then SEQUENCIA, with no module
                // ordering since only one module is expected.
                READ.Pesquisar(dtCarregaMenu, "MODULO MD, ITEMACESSO IA", campos, Fields.ToString(),
                     "IA.IDPERMISSAOPAI DESC, IA.SEQUENCIA",
                     Filter.ToString(), 
                     System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                
                return dtCarregaMenu;
            }
            catch (Exception EX)
            {
                throw new Exception(EX.Message);
            }
        }

        /// <summary>
        /// Works like GetItemAcessoByModulo but filters only by module, fixes TIPOOBJ to 0 or 1 and
        /// leaves out the module description. It uses the older READ.CamposPesq, whose criteria are
        /// set through parallel FieldName and FieldValue arrays.
        /// </summary>
        public DsMENU.CarregaMenuDataTable GetItemMenuByModulo(String idModulo)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu;

            try
            {
                dtCarregaMenu = new DsMENU.CarregaMenuDataTable();

                READ.CamposPesq campos = new READ.CamposPesq();

                // Only slot 0 is filled, and unlike the CamposPesq2 criteria no field type or
                // match kind is given.
                campos.FieldName[0] = "MD.IDMODULO";
                campos.FieldValue[0] = idModulo;

                System.Text.StringBuilder Fields = new System.Text.StringBuilder();
                System.Text.StringBuilder Filter = new System.Text.StringBuilder();

                Fields.Append(@"IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, IA.URL, IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ, IA.IMAGEMATIVA, IA.IMAGEMDESAT, IA.IMAGEMHOVER, 0 PERMITEVIS, 0 PERMITEINC, 0 PERMITEALT, 0 PERMITEEXC, MAX(MD.SIGLA) as SIGLAMODULO");

                Filter.Append(@"MD.IDMODULO = IA.IDMODULO AND IA.TIPOOBJ IN (0,1)
                        GROUP BY IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, IA.URL, IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ, IA.IMAGEMATIVA, IA.IMAGEMDESAT, IA.IMAGEMHOVER");


                READ.Pesquisar(dtCarregaMenu, "MODULO MD, ITEMACESSO IA", campos, Fields.ToString(),
                     "IA.IDPERMISSAOPAI DESC, IA.SEQUENCIA",
                     Filter.ToString(),
                     System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtCarregaMenu;
            }
            catch (Exception EX)
            {
                throw new Exception(EX.Message);
            }
        }

        public DsMENU.CarregaMenuDataTable GetOperacaoRestritaByModulo(String idModulo)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu;

            try
            {
                // Items of TIPOOBJ 3 for the module. The catch below wraps the already rewrapped
                // exception again, keeping only the message.
                dtCarregaMenu = GetItemAcessoByModulo(idModulo, "3");

                return dtCarregaMenu;
            }
            catch (Exception EX)
            {
                throw new Exception(EX.Message);
            }
        }
        
        public DsMENU.CarregaMenuDataTable GetBotoesByModulo(String idModulo)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu;

            try
            {
                // Items of TIPOOBJ 2 for the module, the same type GetBotoesAtivos fixes in its
                // filter.
                dtCarregaMenu = GetItemAcessoByModulo(idModulo, "2");

                return dtCarregaMenu;
            }
            catch (Exception EX)
            {
                throw new Exception(EX.Message);
            }
        }

        /// <summary>
        /// Searches active buttons (SITUACAO 1, TIPOOBJ 2) by module SIGLA, item id, object name
        /// and URL, ordered by item id.
        /// </summary>
        public DsMENU.CarregaBotoesDataTable GetBotoesAtivos(String idItem, String NomeBotao, String SiglaModulo, String URL)
        {
            DsMENU.CarregaBotoesDataTable dtCarregaBotoes;

            try
            {
                dtCarregaBotoes = new DsMENU.CarregaBotoesDataTable();

                READ.CamposPesq2 campos = new READ.CamposPesq2(4);

                campos.ListaCampos[0].NomeCampo = "M.SIGLA";
                campos.ListaCampos[0].NomeParametro = "SIGLA";
                campos.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[0].ValorPesquisa = SiglaModulo;

                campos.ListaCampos[1].NomeCampo = "A.IDITEMACESSO";
                campos.ListaCampos[1].NomeParametro = "IDITEMACESSO";
                campos.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Numerico;
                campos.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[1].ValorPesquisa = idItem;

                // NOMEOBJ uses an exact match here, unlike the contains match in GetItemAcesso, so
                // the button name must be given in full.
                campos.ListaCampos[2].NomeCampo = "A.NOMEOBJ";
                campos.ListaCampos[2].NomeParametro = "NOMEOBJ";
                campos.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.IgualA;
                campos.ListaCampos[2].ValorPesquisa = NomeBotao;

                campos.ListaCampos[3].NomeCampo = "A.URL";
                campos.ListaCampos[3].NomeParametro = "URL";
                campos.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Texto;
                campos.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.Contem;
                campos.ListaCampos[3].ValorPesquisa = URL;

                System.Text.StringBuilder Fields = new System.Text.StringBuilder();
                System.Text.StringBuilder Filter = new System.Text.StringBuilder();

                Fields.Append(@"A.IDITEMACESSO, A.DESCRICAO, A.NOMEOBJ, A.URL, A.TIPOOBJ, A.IMAGEMATIVA, A.IMAGEMDESAT, A.IMAGEMHOVER, A.IDMODULO");
                // The join and the active-button conditions apply whatever criteria are passed.
                Filter.Append(@"A.IDMODULO = M.IDMODULO AND A.SITUACAO = 1 AND A.TIPOOBJ = 2");

                READ.Pesquisar(dtCarregaBotoes, "ITEMACESSO A, MODULO M", campos, Fields.ToString(),
                    "A.IDITEMACESSO", Filter.ToString(), 
                    System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtCarregaBotoes;
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// Caches the module's active buttons in Application state under BOTOES, which every
        /// request of the web application shares. The entry is written only when it is absent or
        /// when recriar is true.
        /// </summary>
        public void AtualizarBotoesAplicacao(Page pagina, String SiglaModulo, Boolean recriar)
        {
            DsMENU.CarregaBotoesDataTable dtCarregaBotoes = new DsMENU.CarregaBotoesDataTable();

            // The query runs on every call, even when the cached table is kept and this result is
            // discarded.
            dtCarregaBotoes = GetBotoesAtivos(null, null, SiglaModulo, null);

            if ((pagina.Application["BOTOES"] == null) || (recriar))
            {
                // The old entry is removed before adding, so the new table is the one stored under
                // BOTOES.
                if (pagina.Application["BOTOES"] != null)
                {
                    pagina.Application.Remove("BOTOES");
                }
                
                pagina.Application.Add("BOTOES", dtCarregaBotoes);
            }
        }

        /// <summary>
        /// Drop-down of the module's TIPOOBJ 3 items, with the module id passed on as text.
        /// </summary>
        public ListItem[] GetListaOperacaoRestritaByModulo(Nullable<Decimal> idModulo)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu = new DsMENU.CarregaMenuDataTable();
            dtCarregaMenu = GetOperacaoRestritaByModulo(idModulo.ToString());
            return Utilitarios.MontaListaDropDown(dtCarregaMenu, "IDITEMACESSO", "DESCRICAO");
        }

        /// <summary>
        /// Drop-down of the module's TIPOOBJ 2 items, with the module id passed on as text.
        /// </summary>
        public ListItem[] GetListaBotoesByModulo(Nullable<Decimal> idModulo)
        {
            DsMENU.CarregaMenuDataTable dtCarregaMenu = new DsMENU.CarregaMenuDataTable();
            dtCarregaMenu = GetBotoesByModulo(idModulo.ToString());
            return Utilitarios.MontaListaDropDown(dtCarregaMenu, "IDITEMACESSO", "DESCRICAO");
        }

        /// <summary>
        /// Deletes one access item. It reads the row by id, then deletes that row through
        /// Utilitarios.Gravar inside a transaction on a new connection. Failures are shown to the
        /// user through Controle, not thrown.
        /// </summary>
        public void Excluir(String idItemAcesso, String idEmpresaLogada, String idUsuarioLogado, Control Controle, 
                            String SiglaModulo, String UserHostName, String Url)
        {
            try
            {
                DsITEMACESSO.ITEMACESSODataTable DtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();

                // If no row has this id, DtItemAcesso[0] below throws, and the inner catch turns
                // that into an alert.
                DtItemAcesso = GetItemAcesso(idItemAcesso, null, null, null, null, null, null, null, null);

                using (OleDbConnection Conexao = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction Transacao = null;

                    try
                    {
                        // Atualiza a tabela de Auditoria.
                        Conexao.Open();

                        // Code 4 is the Cadastrar_Item_Acesso functionality, the one the page's
                        // history reads (the event itself comes from the trigger).
                        Int32 Evento = 4; // Exclusão                     
                        // The audit call receives the connection, so Open must run first; it also
                        // receives the Evento code and runs before BeginTransaction.
                        AUDITORIA Auditoria = new AUDITORIA();
                        Auditoria.SetarParametrosAuditoria(idEmpresaLogada.ToString(), idUsuarioLogado.ToString(), SiglaModulo, UserHostName, Url.ToString(), "s", Conexao, Evento);


                        Transacao = Conexao.BeginTransaction();

                        // Gravar gets no page, only the loaded row and the Excluir action, on the
                        // same connection and transaction.
                        Utilitarios.Gravar(null, DtItemAcesso[0], AcoesPagina.Excluir, Conexao, Transacao);

                        Transacao.Commit();
                    }
                    catch (Exception EE)
                    {
                        try
                        {
                            // Transacao is still null when Open or the audit call fails, so
                            // Rollback throws and the empty catch swallows it; the alert below
                            // still reports the original error.
                            Transacao.Rollback();
                        }
                        catch
                        {
                        }
                        Utilitarios.Alerta(Controle, Utilitarios.MensagemErro(EE));
                    }
                }
            }
            catch (Exception EE)
            {
                // Catches failures outside the connection block, such as the GetItemAcesso lookup,
                // which arrives as a plain Exception.
                Utilitarios.Alerta(Controle, Utilitarios.MensagemErro(EE));
            }
        }

        /// <summary>
        /// Saves one access item, returning true after commit or false after alerting the error.
        /// Gravar receives the page, a new row and the action from Utilitarios.GetAcao; this method
        /// sets no column values itself.
        /// </summary>
        public Boolean Salvar(Page pagina,
                               String idEmpresaLogada, String idUsuarioLogado, Control Controle,
                               String SiglaModulo, String UserHostName, String Url)
        {
            DsITEMACESSO.ITEMACESSODataTable DtItemAcesso = new DsITEMACESSO.ITEMACESSODataTable();
            // The row comes from a fresh table and is never added to it, so it holds only the
            // table's defaults when handed to Gravar.
            DataRow DR = DtItemAcesso.NewRow();

            using (OleDbConnection Conexao = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction Transacao = null;

                try
                {
                    Conexao.Open();

                    // Code 4 is the Cadastrar_Item_Acesso functionality, as in Excluir.
                    Int32 Evento = 4;
                    AUDITORIA Auditoria = new AUDITORIA();
                    Auditoria.SetarParametrosAuditoria(idEmpresaLogada.ToString(), idUsuarioLogado.ToString(), SiglaModulo, UserHostName, Url.ToString(), "s", Conexao, Evento);

                    Transacao = Conexao.BeginTransaction();

                    // Runs on the connection and transaction opened here, so a failure in Gravar
                    // is rolled back in the catch.
                    Utilitarios.Gravar(pagina, DR, Utilitarios.GetAcao(), Conexao, Transacao);

                    Transacao.Commit();
                    // The return sits inside the using block; the connection is still disposed on
                    // the way out.
                    return true;
                }
                catch (Exception EE)
                {
                    try
                    {
                        // Same guarded rollback as in Excluir: Transacao is null if Open or the
                        // audit call failed, and the empty catch absorbs that.
                        Transacao.Rollback();
                    }
                    catch
                    {
                    }
                    Utilitarios.Alerta(Controle, Utilitarios.MensagemErro(EE));
                    return false;
                }
                
            }
        }
    }
}
