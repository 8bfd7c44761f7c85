using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Android.Gms.Maps.Model;
using StandIn;
using Vizinhos;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own port. A server started
    /// by one test never answers another.
    /// </summary>
    readonly int port = FreePort();

    public AppTests()
    {
        // Clears the activities, opened addresses, dialog and crash left by the previous test, on
        // the UI thread.
        Phone.Reset();
        MainActivity.ip_add = "127.0.0.1:" + port;
        MainActivity.logged_user = "NULL";
        // pt-BR writes decimals with a comma, so the coordinate checks below would show any
        // coordinate that is parsed or printed with the current culture rather than an invariant
        // one.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("pt-BR");
    }

    /// <summary>
    /// Runs after every test and fails it if any UI-thread handler threw, even one whose assertions
    /// passed.
    /// </summary>
    public void Dispose() => Assert.Null(Phone.Crash);

    static void Start(Type activity) => Phone.Run(() => Phone.Start(activity));

    /// <summary>
    /// Port 0 lets the system pick a free port. The listener is stopped at once so that AppServer
    /// can bind the same number.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Talks to the test's server directly, bypassing the app, to seed users or occurrences or to
    /// read them back. .Result blocks until the reply arrives.
    /// </summary>
    string Send(string query) => new HttpClient().GetStringAsync($"http://127.0.0.1:{port}/app.php?{query}").Result;

    static (string, double, double, float) Pin(Marker marker) => (marker.Title, marker.Position.Latitude, marker.Position.Longitude, marker.Hue);

    /// <summary>
    /// Goes from the login screen to registration and fills all six fields, with fixed phone,
    /// address and password. It leaves the app's answer dialog open for the caller to check.
    /// </summary>
    static void Register(string nome, string cpf, string login)
    {
        Start(typeof(MainActivity));
        Phone.Click("buttonRegista");
        Phone.Type("nome", nome);
        Phone.Type("telefone", "31 99999-0000");
        Phone.Type("cpf", cpf);
        Phone.Type("endereco", "Rua da Bahia, 100");
        Phone.Type("login", login);
        Phone.Type("senha", "segredo");
        Phone.Click("registrar");
    }

    static void AssertCamera(double latitude, double longitude, float zoom)
    {
        Assert.Equal(latitude, UserPage.map.CameraPosition.Target.Latitude);
        Assert.Equal(longitude, UserPage.map.CameraPosition.Target.Longitude);
        Assert.Equal(zoom, UserPage.map.CameraPosition.Zoom);
    }

    [Fact]
    public void LoginScreenOpensForgotWhichConfirmsTheEmailAndGoesBack()
    {
        Start(typeof(MainActivity));
        // SetContentView lists only elements with an id, in layout order, so this pins both the
        // login screen's widgets and their order.
        Assert.Equal(new[] { "editText1", "editText2", "esquecers", "button1", "buttonRegista" }, Phone.Top.Views.Select(view => view.Name));
        Phone.Click("esquecers");
        Assert.IsType<Forgot>(Phone.Top);
        Phone.Type("email", "ana@example.com");
        Phone.Click("recovery");
        Assert.Equal("Sucesso!", Phone.Dialog.Title);
        Assert.Equal("O e-mail de recuperação foi enviado para: ana@example.com", Phone.Dialog.Message);
        Phone.Ok();
        // After Ok, the test expects Forgot to have finished and the dialog to be gone, leaving
        // MainActivity on top.
        Assert.IsType<MainActivity>(Phone.Top);
        Assert.Null(Phone.Dialog);
    }

    [Fact]
    public void SobreOpensTheThreeAddressesAndSairEndsTheApp()
    {
        Start(typeof(UserPage));
        Phone.Menu("Sobre");
        Assert.Equal("Informações", Phone.Top.ActionBar.Title);
        Phone.Click("imageButton1");
        Phone.Click("imageButton2");
        Phone.Click("imageButton3");
        // Device.OpenUri only records each address in Phone.Opened, in click order.
        Assert.Equal(new[] { "https://delegaciavirtual.sids.mg.gov.br/", "http://portaldeservicos.pbh.gov.br/portalservicos/view/paginas/escolheHome.jsf", "http://www.provider.example/" }, Phone.Opened);
        // Back finishes Info, so the Sair menu item is chosen on UserPage, and it must close every
        // activity.
        Phone.Back();
        Phone.Menu("Sair");
        Assert.Empty(Phone.Activities);
    }

    [Fact]
    public void ProcurarMovesTheCameraToAKnownPlaceAndCloses()
    {
        Start(typeof(UserPage));
        Phone.Menu("Procurar");
        // No server is needed here: Procurar's lookup goes to the stub Geocoder. A name missing
        // from places.txt must leave the Procurar screen open and the camera where UserPage put
        // it.
        Phone.Type("local_procurar", "Lugar Nenhum");
        Phone.Click("buttonProcurar");
        Assert.IsType<Procurar>(Phone.Top);
        AssertCamera(-19.931383, -43.937812, 15);
        // The spaces and lower case test the Geocoder's trim and case-insensitive match. A hit
        // moves the camera and closes Procurar.
        Phone.Type("local_procurar", " mercado central ");
        Phone.Click("buttonProcurar");
        Assert.IsType<UserPage>(Phone.Top);
        AssertCamera(-19.9227, -43.9434, 15);
    }

    [Fact]
    public void LogInWelcomesARegisteredUserAndRefusesAWrongPassword()
    {
        new AppServer(port);
        // Seeds the user straight into the server, so the test covers only logging in.
        Send("registro=1&nome=Ana&telefone=3199&cpf=52998224725&endereco=Rua&login=ana&senha=segredo");
        Start(typeof(MainActivity));
        Phone.Type("editText1", "ana");
        Phone.Type("editText2", "errada");
        Phone.Click("button1");
        Assert.Equal("Usuário ou senha incorretos!", Phone.Dialog.Message);
        Phone.Ok();
        Phone.Type("editText2", "segredo");
        Phone.Click("button1");
        Assert.Equal("Bem Vindo!", Phone.Dialog.Title);
        Assert.Equal("Você foi logado como ana!", Phone.Dialog.Message);
        Phone.Ok();
        Assert.IsType<UserPage>(Phone.Top);
        Assert.Equal("ana", MainActivity.logged_user);
    }

    [Fact]
    public void LogInSendsNothingWithAnEmptyFieldAndSaysWhenTheServerIsDown()
    {
        Start(typeof(MainActivity));
        Phone.Type("editText1", "ana");
        Phone.Click("button1");
        // With the password still empty, the test expects no dialog at all.
        Assert.Null(Phone.Dialog);
        Phone.Type("editText2", "segredo");
        Phone.Click("button1");
        // No AppServer is started here, so nothing listens on the port that FreePort picked.
        Assert.StartsWith("O servidor não responde", Phone.Dialog.Message);
    }

    [Fact]
    public void RegisterLogsTheUserInAndRefusesATakenLoginOrShortFields()
    {
        new AppServer(port);
        Register("Ana Souza", "529.982.247-25", "ana");
        Assert.Equal("Parabéns!", Phone.Dialog.Title);
        Phone.Ok();
        Assert.Equal("ana", MainActivity.logged_user);
        Assert.IsType<UserPage>(Phone.Top);
        // Reset clears only the phone. The server keeps the user "ana", so the next registration
        // with that login must be refused.
        Phone.Reset();
        Register("Ana Lima", "529.982.247-25", "ana");
        Assert.Contains("O login ana já está em uso!", Phone.Dialog.Message);
        Phone.Ok();
        Assert.IsType<MainActivity>(Phone.Top);
        // The name "Jo" is the only field here that differs from a valid registration, so it alone
        // has to trigger the fields message.
        Register("Jo", "529.982.247-25", "joana");
        Assert.Equal("Preencha todos os campos adequadamente!", Phone.Dialog.Message);
    }

    [Fact]
    public void UserPageShowsAMarkerPerOccurrenceColouredByType()
    {
        new AppServer(port);
        Send("ocorrencia=1&local=Praça Sete&tipo=assalto&lat=-19.9192&long=-43.9386&descricao=Roubo de celular");
        Send("ocorrencia=1&local=Mineirão&tipo=infraestrutura&lat=-19.8659&long=-43.9711&descricao=Buraco na rua");
        Send("ocorrencia=1&local=Mercado Central&tipo=acidente&lat=-19.9227&long=-43.9434&descricao=Batida");
        Start(typeof(UserPage));
        // The markers can arrive after Phone.Run returns, because Quiet is 0 in tests. WaitFor
        // re-checks the count on the UI thread for up to 10 seconds.
        Assert.True(Phone.WaitFor(() => UserPage.map.Markers.Count == 3));
        // The expected hues are BitmapDescriptorFactory's HueRed 0, HueBlue 240 and HueYellow 60
        // for assalto, infraestrutura and acidente, with markers in the server's order.
        Assert.Equal(new[] { ("Roubo de celular", -19.9192, -43.9386, 0f), ("Buraco na rua", -19.8659, -43.9711, 240f), ("Batida", -19.9227, -43.9434, 60f) }, UserPage.map.Markers.Select(Pin));
        AssertCamera(-19.931383, -43.937812, 15);
        Assert.Equal(new[] { "Adicionar", "Procurar", "Sobre", "Sair" }, Phone.Top.Menu.Items.Select(item => item.Title));
    }

    [Fact]
    public void AdicionarPutsTheOccurrenceOnTheMapAndOnTheServer()
    {
        new AppServer(port);
        Send("ocorrencia=1&local=Praça Sete&tipo=assalto&lat=-19.9192&long=-43.9386&descricao=Roubo de celular");
        Start(typeof(UserPage));
        Assert.True(Phone.WaitFor(() => UserPage.map.Markers.Count == 1));
        Phone.Menu("Adicionar");
        Phone.Check("frag2");
        Phone.Type("editText2", "Buraco na rua");
        Phone.Type("editText7", "Mercado Central");
        Phone.Click("button1");
        Assert.Equal("A ocorrência foi registrada com sucesso!", Phone.Dialog.Message);
        Assert.IsType<Ocorrencia>(Phone.Top);
        Assert.Equal(("Buraco na rua", -19.9227, -43.9434, 240f), Pin(UserPage.map.Markers.Last()));
        // The camera must zoom to 18 on the new occurrence, closer than the 15 that UserPage
        // starts at.
        AssertCamera(-19.9227, -43.9434, 18);
        Phone.Ok();
        Assert.IsType<UserPage>(Phone.Top);
        // AppServer stores lat and long exactly as sent. This checks that the app wrote them with
        // a dot despite the pt-BR culture.
        Assert.Contains("\"latitude\":\"-19.9227\",\"longitude\":\"-43.9434\"", Send("get_data=1"));
        // A fresh UserPage must load both occurrences back from the server, the new one last.
        Start(typeof(UserPage));
        Assert.True(Phone.WaitFor(() => UserPage.map.Markers.Count == 2));
        Assert.Equal(("Buraco na rua", -19.9227, -43.9434, 240f), Pin(UserPage.map.Markers.Last()));
    }

    [Fact]
    public void AdicionarSaysWhenTheServerIsDownOrThePlaceIsUnknown()
    {
        Start(typeof(UserPage));
        Phone.Menu("Adicionar");
        Phone.Type("editText2", "Buraco na rua");
        Phone.Type("editText7", "Mercado Central");
        Phone.Click("button1");
        Assert.Equal("Erro ao registrar ocorrência!", Phone.Dialog.Message);
        Phone.Ok();
        // The server starts mid-test on the same port. The second failure must therefore come from
        // the unknown place, not from the missing server.
        new AppServer(port);
        Phone.Type("editText7", "Lugar Nenhum");
        Phone.Click("button1");
        Assert.Equal("Erro ao registrar ocorrência!", Phone.Dialog.Message);
        Assert.IsType<Ocorrencia>(Phone.Top);
        // Neither attempt may have stored an occurrence.
        Assert.DoesNotContain("latitude", Send("get_data=1"));
    }

    [Theory]
    [InlineData("529.982.247-25", "Você foi registrado com sucesso!")]
    [InlineData("52998224725", "Você foi registrado com sucesso!")]
    [InlineData("529.982.247-24", "CPF inválido!")]
    [InlineData("111.111.111-11", "CPF inválido!")]
    [InlineData("529.982.247-2", "CPF inválido!")]
    public void RegisterSendsOnlyAValidCpf(string cpf, string message)
    {
        new AppServer(port);
        Register("Ana Souza", cpf, "ana");
        Assert.Equal(message, Phone.Dialog.Message);
    }
}
