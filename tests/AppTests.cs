using System;
using System.Linq;
using StandIn;
using Vizinhos;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests : IDisposable
{
    public AppTests() => Phone.Reset();

    public void Dispose() => Assert.Null(Phone.Crash);

    static void Start(Type activity) => Phone.Run(() => Phone.Start(activity));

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
        Assert.Equal(new[] { "editText1", "editText2", "esquecers", "button1", "buttonRegista" }, Phone.Top.Views.Select(view => view.Name));
        Phone.Click("esquecers");
        Assert.IsType<Forgot>(Phone.Top);
        Phone.Type("email", "ana@example.com");
        Phone.Click("recovery");
        Assert.Equal("Sucesso!", Phone.Dialog.Title);
        Assert.Equal("O e-mail de recuperação foi enviado para: ana@example.com", Phone.Dialog.Message);
        Phone.Ok();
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
        Assert.Equal(new[] { "https://delegaciavirtual.sids.mg.gov.br/", "http://portaldeservicos.pbh.gov.br/portalservicos/view/paginas/escolheHome.jsf", "http://www.provider.example/" }, Phone.Opened);
        Phone.Back();
        Phone.Menu("Sair");
        Assert.Empty(Phone.Activities);
    }

    [Fact]
    public void ProcurarMovesTheCameraToAKnownPlaceAndCloses()
    {
        Start(typeof(UserPage));
        Phone.Menu("Procurar");
        Phone.Type("local_procurar", "Lugar Nenhum");
        Phone.Click("buttonProcurar");
        Assert.IsType<Procurar>(Phone.Top);
        AssertCamera(-19.931383, -43.937812, 15);
        Phone.Type("local_procurar", " mercado central ");
        Phone.Click("buttonProcurar");
        Assert.IsType<UserPage>(Phone.Top);
        AssertCamera(-19.9227, -43.9434, 15);
    }
}
