/*
 * Stand-in for the auction house's web service, which can't be reached from here: the ASP pages under
 * homesite/webservice/mobile/shared/ that the app calls, and the live auction room of App.uriPregao.
 * An ASP.NET Core minimal API on 127.0.0.1 that does the real work (Leiloeiro) on the data of
 * dados.json, kept in memory while it runs. Replies are the app's own types as JSON, or plain text
 * where the app shows the reply as it is. Mail that the service would send goes to its output.
 *   dotnet run --project stubs/Servidor [porta]      (default: VELRITOR_PORTA or 5080)
 */
using System.Text.Json;

namespace VelriTor.Servidor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Criar(args);
            app.Start();
            Console.WriteLine("Serviço do leilão em " + app.Urls.First());
            app.WaitForShutdown();
        }

        public static WebApplication Criar(string[] args)
        {
            var porta = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("VELRITOR_PORTA") ?? "5080";
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + porta);
            var app = builder.Build();

            var leiloeiro = Leiloeiro.Carregar(Path.Combine(AppContext.BaseDirectory, "dados.json"));
            IResult Json<T>(Func<T> resposta)
            {
                lock (leiloeiro)
                    return Results.Content(JsonSerializer.Serialize(resposta()), "application/json");
            }
            IResult Texto(Func<string> resposta)
            {
                lock (leiloeiro)
                    return Results.Text(resposta());
            }

            var shared = app.MapGroup("/homesite/webservice/mobile/shared").DisableAntiforgery();
            shared.MapGet("agendaLeiloes.asp", (int q) => Json(() => leiloeiro.Agenda(q)));
            shared.MapPost("clienteLogin.asp", (IFormCollection f) => Json(() => leiloeiro.Login(f["u"], f["p"])));
            shared.MapPost("recuperarSenha.asp", (IFormCollection f) => Texto(() => leiloeiro.RecuperarSenha(f["emailCliente"])));
            shared.MapPost("enviarContato.asp", (IFormCollection f) =>
                Texto(() => leiloeiro.EnviarContato(f["nomeCliente"], f["emailCliente"], f["mensagemCliente"])));
            shared.MapPost("clienteHabilitacao.asp", (IFormCollection f) => Json(() => leiloeiro.Habilitar(f["LeilaoId"], f["ClienteId"])));

            shared.MapGet("listarLotes.asp", (int leilaoId) => Json(() => leiloeiro.ListarLotes(leilaoId)));
            shared.MapGet("buscarLotes.asp", (string q) => Json(() => leiloeiro.Buscar(q)));
            shared.MapGet("listarFotos.asp", (string leilaoId, string lote) => Json(() => leiloeiro.ListarFotos(leilaoId, lote)));
            shared.MapGet("listarLances.asp", (string leilaoId, string lote) => Json(() => leiloeiro.ListarLances(leilaoId, lote)));
            shared.MapPost("clienteLance.asp", (IFormCollection f) => Json(() => leiloeiro.Lancar(f["LeilaoId"], f["Lote"], f["ClienteId"])));
            shared.MapPost("clienteLanceAuto.asp", (IFormCollection f) =>
                Json(() => leiloeiro.LancarAutomatico(f["LeilaoId"], f["Lote"], f["ClienteId"], f["ValorLance"])));
            shared.MapPost("clienteLanceAutoGet.asp", (IFormCollection f) => Texto(() => leiloeiro.LimiteGravado(f["LeilaoId"], f["Lote"], f["ClienteId"])));
            shared.MapPost("clienteLanceAutoDelete.asp", (IFormCollection f) => Texto(() => leiloeiro.RemoverLimite(f["LeilaoId"], f["Lote"], f["ClienteId"])));

            app.MapGet("/clientes/redirecionaleilao/token/{token}", (string token) =>
            {
                lock (leiloeiro)
                {
                    var (status, html) = leiloeiro.Pregao(token);
                    return Results.Content(html, "text/html; charset=utf-8", statusCode: status);
                }
            });
            return app;
        }
    }
}
