// Stand-in for the app's backend (app.php on its web server, not part of this project): answers GET /app.php on
// 127.0.0.1 with the JSON that the activities read, keeping users and occurrences in memory while it runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class AppServer
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, NameValueCollection> users = new Dictionary<string, NameValueCollection>();
    readonly List<Dictionary<string, string>> occurrences = new List<Dictionary<string, string>>();

    public AppServer(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        new AppServer(int.Parse(args[0]));
        Console.WriteLine($"Servidor pronto em http://127.0.0.1:{args[0]}/app.php");
        Thread.Sleep(Timeout.Infinite);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            if (context.Request.Url.AbsolutePath == "/app.php")
            {
                object answer;
                lock (users)
                    answer = Answer(context.Request.QueryString);
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(answer));
            }
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    object Answer(NameValueCollection query)
    {
        string login = query["login"] ?? "";
        if (query["logar"] == "1")
            return new { login = users.TryGetValue(login, out NameValueCollection user) && user["senha"] == query["senha"] ? login : "NULL" };
        if (query["registro"] == "1")
        {
            if (users.ContainsKey(login))
                return new { registro = "O login " + login + " já está em uso!" };
            users[login] = query;
            return new { registro = "Sucesso" };
        }
        if (query["ocorrencia"] == "1")
        {
            occurrences.Add(new Dictionary<string, string> { ["descricao"] = query["descricao"], ["tipo"] = query["tipo"], ["latitude"] = query["lat"], ["longitude"] = query["long"] });
            return new { registro = "Sucesso" };
        }
        if (query["get_data"] == "1")
            return new { Locations = new { Location = occurrences } };
        return new { erro = "Pedido desconhecido" };
    }
}
