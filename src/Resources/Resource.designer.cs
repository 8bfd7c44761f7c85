namespace Vizinhos
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int button1 = 0x7f050000;
            public const int buttonProcurar = 0x7f050001;
            public const int buttonRegista = 0x7f050002;
            public const int cpf = 0x7f050003;
            public const int editText1 = 0x7f050004;
            public const int editText2 = 0x7f050005;
            public const int editText7 = 0x7f050006;
            public const int email = 0x7f050007;
            public const int endereco = 0x7f050008;
            public const int esquecers = 0x7f050009;
            public const int frag1 = 0x7f05000a;
            public const int frag2 = 0x7f05000b;
            public const int imageButton1 = 0x7f05000c;
            public const int imageButton2 = 0x7f05000d;
            public const int imageButton3 = 0x7f05000e;
            public const int local_procurar = 0x7f05000f;
            public const int login = 0x7f050010;
            public const int map = 0x7f050011;
            public const int nome = 0x7f050012;
            public const int recovery = 0x7f050013;
            public const int registrar = 0x7f050014;
            public const int senha = 0x7f050015;
            public const int telefone = 0x7f050016;
        }

        public partial class Layout
        {
            public const int DialogCustomMessage = 0x7f030000;
            public const int Forgot = 0x7f030001;
            public const int Info = 0x7f030002;
            public const int Login = 0x7f030003;
            public const int OcorrenciasLayout = 0x7f030004;
            public const int Procurar = 0x7f030005;
            public const int Registro = 0x7f030006;
        }

        public partial class Menu
        {
            public const int menu = 0x7f040000;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f020000;
        }
    }
}
