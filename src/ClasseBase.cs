namespace dllSintegra
{
    internal abstract class ClasseBase
    {
        // Table and primary key of the derived class, set by DefinirTabelaECampoPK.
        protected string _Tabela;
        protected string _CampoPK;
        protected Conexao CN = new Conexao();

        protected ClasseBase()
        {
            DefinirTabelaECampoPK();
        }

        public abstract void DefinirTabelaECampoPK();
    }
}
