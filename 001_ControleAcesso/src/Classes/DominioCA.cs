using System;
using System.Web.UI.WebControls;

namespace ControleAcesso.Classes
{
    /// <summary>
    /// Classe que Gerencia os Dominios 
    /// </summary>
    public static class DominioCA
    {
        /// <summary>
        /// Enum que recebe o Dominio 
        /// </summary>
        public enum Dominios
        {
            /// <summary>
            /// Each value selects an enum in BuscaConteudoDominio; adding one here needs a matching
            /// case there.
            /// </summary>
            DomTipoObjItemAcesso = 0,
             DomTipoAcessoUsuario = 1,
             DomFuncionalidadeModuloCA = 2,
             DomFuncionalidadeModuloCF = 3,
             DomFuncionalidadeModuloVT = 4,
             DomFuncionalidadeModuloES = 5,
             DomFuncionalidadeModuloSN = 6,
             DomFuncionalidadeModuloIM = 7,
             DomFuncionalidadeModuloCC = 8,
         }
        //Dominio Tipo de Objeto de item de acesso
        public enum DomTipoObjItemAcesso { Item_de_Menu = 0, Página = 1, Botão = 2, Operação_Restrita = 3 };
        //Dominio Tipo de Acesso
        public enum DomTipoAcessoUsuario
        {
            /// <summary>
            /// There is no 0, so a list built from this domain has only these two items.
            /// </summary>
            Colaborador = 1, Acesso_Externo = 2
        };
        //Dominio Funcionalidades do Modulo VT
        public enum DomFuncionalidadeModuloVT
        {
            Cadastrar_Locations = 1,
            Gerar_Fatura_Locations = 2,
            Gerar_Titulo = 3,
            Cadastrar_PedidoVT = 4,
            Cadastrar_PedidoVT_Itens = 5,
            Cadastrar_Location_DadosCobranca = 6,
            Cadastrar_Endereco = 18,
            Cadastrar_Endereco_Eletronico = 19,
            Cadastrar_Telefone = 20
        };
        //Dominio Funcionalidades do Modulo IT
        public enum DomFuncionalidadeModuloIT
        {
            Cadastrar_Caixa = 1,
            Cadastrar_Produto = 2,
        };
        //Dominio Funcionalidades do Modulo CA
        public enum DomFuncionalidadeModuloCA
        {
            Cadastrar_Empresa = 1,
            Cadastrar_Departamento = 2,
            Cadastrar_Modulo = 3,
            Cadastrar_Item_Acesso = 4,
            Cadastrar_Perfil = 5,
            Cadastrar_Usuario = 6,
            Cadastrar_Permissao_Acesso = 7,
            Cadastrar_Usuario_Perfil = 8,
            Cadastrar_Usuario_Departamento = 9,
        };
        //Dominio Eventos auditados
        public enum DomEventoCA { Incluir = 1, Alterar = 2, Excluir = 3 };
        //Dominio Funcionalidades do Modulo CF
        public enum DomFuncionalidadeModuloCF
        {
            Cadastrar_Pais = 1,
            Cadastrar_Municipio = 2,
            Parametros = 3,
            Cadastrar_Nivel_Escolar = 4,
            Cadastrar_Modalidade_Escolar = 5,
            Cadastrar_Serie_Escolar = 6,
            Cadastrar_Instituicao_Ensino = 7,
            Cadastrar_Instituicao_Ensino_SeriesCursos = 8,
            Cadastrar_Templates_Horarios = 9,
            Cadastrar_Turmas = 10,
            Cadastrar_Turmas_Horarios = 11,
            Cadastrar_Instituicao_Usuario = 12,
            Cadastrar_Endereco = 18,
            Cadastrar_Endereco_Eletronico = 19,
            Cadastrar_Telefone = 20,
            Cadastrar_Grupo_Mensagem = 21,
            Cadastrar_Grupo_Mensagem_Destinatario = 22,
            Cadastrar_Mensagem = 23,
            Cadastrar_Mensagem_Destinatario = 24
        };

        //Dominio Funcionalidades do Modulo ES
        public enum DomFuncionalidadeModuloES
        {
            Cadastrar_Alunos = 1,
            Cadastrar_Alunos_Turmas = 2,
            Processar_Arquivo_Auditoria = 3,
            Pre_Cadastro_Aluno = 4
        };

        //Dominio Funcionalidades do Modulo SN
        public enum DomFuncionalidadeModuloSN
        {
            Sincronizar_Instituicao_Ensino = 1,
            Sincronizar_Providers = 2,
            Sincronizar_Alunos = 3,
            Sincronizar_Users = 4,
            Sincronizar_ScheduleRestr = 5
        };
        //Dominio Funcionalidades do Modulo IM
        public enum DomFuncionalidadeModuloIM
        {
            Importar_Dados_CCT = 1
        };
        //Dominio Funcionalidades do Modulo CC
        public enum DomFuncionalidadeModuloCC
        {
            Cadastrar_Empresas_Transportes= 1,
            /// <summary>
            /// Members without a value continue from 1, giving 2 to 6; the values jump to 18 after
            /// that.
            /// </summary>
            Cadastrar_Tipos_Movimentos , 
            Cadastrar_Aplicacoes , 
            Cadastrar_Aplicacoes_Grupos, 
            Cadastrar_Empresas_Transportes_ContaCorrente, 
            Cadastrar_Repasses,  
            /// <summary>
            /// 18 to 20 repeat the address and phone numbers used in the VT and CF modules.
            /// </summary>
            Cadastrar_Endereco = 18,
            Cadastrar_Endereco_Eletronico = 19,
            Cadastrar_Telefone = 20,

        };
        /// <summary>
        /// Retorna o dominio 
        /// </summary>
        /// <param name="dominio">Dominio que Deseja</param>
        /// <returns>Retorna ListItem[] com o dominio de tipo desejado</returns>
        public static ListItem[] GetDominio(DominioCA.Dominios dominio)
        {
            //Busca o Conteudo de Dominios
            Type EnumDominio = BuscaConteudoDominio(dominio);

            //Pega Todos os Valores do Enumerador
            Array values = Enum.GetValues(EnumDominio);

            //Contrói o Objeto que Será Retornado com os Valores
            ListItem[] RetorArray = new ListItem[values.Length];

            //Percorre o Enumerador Para Carregar o Array de Retorno
            for (int i = 0; i < values.Length; i++)
            {
                //Inicializa uma Variavel Temporaria do Tipo ListItem
                ListItem ItemTemp = new ListItem();
                //Carrega o Valor
                ItemTemp.Value = ((int)values.GetValue(i)).ToString();
                //Carrega o Texto Subistituindo o "_" por " " Para Caso de Nomes compostos 
                ItemTemp.Text = Enum.GetName(EnumDominio, values.GetValue(i)).Replace('_', ' ');
                //Caso o Item For EmBranco Passa EmBranco
                if (ItemTemp.Text == "EmBranco")
                {
                    // A member named "EmBranco" becomes an empty item with an empty value, giving
                    // a blank first choice in a list.
                    ItemTemp.Text = "";
                    ItemTemp.Value = "";
                }
                //Joga o Novo ItemtTemp no Array
                RetorArray.SetValue(ItemTemp, i);
            }
            //Retorna o Array
            return RetorArray;
        }
        /// <summary>
        /// Busca o Conteudo de dominio
        /// </summary>       
        public static Type BuscaConteudoDominio(DominioCA.Dominios dominio)
        {
            // Any value not matched below falls back to the VT functionality enum.
            Type tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloVT);
            switch ((int)dominio)
            {
                case (int)DominioCA.Dominios.DomTipoObjItemAcesso:
                    tipoEnum = typeof(DominioCA.DomTipoObjItemAcesso);
                    break;
                case (int)DominioCA.Dominios.DomTipoAcessoUsuario:
                    tipoEnum = typeof(DominioCA.DomTipoAcessoUsuario);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloCA:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloCA);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloCF:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloCF);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloVT:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloVT);
                    break;                                    
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloES:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloES);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloSN:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloSN);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloIM:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloIM);
                    break;
                case (int)DominioCA.Dominios.DomFuncionalidadeModuloCC:
                    tipoEnum = typeof(DominioCA.DomFuncionalidadeModuloCC);
                    break;
            }
            return tipoEnum;
        }
    }
}
