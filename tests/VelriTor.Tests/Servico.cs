/*
 * Starts the server app in-process and counts the requests it receives, for tests that drive the
 * phone app against it. The constructor builds the app with Servidor.Program.Criar, adds a
 * middleware that records each request path into a concurrent bag, starts it synchronously and
 * keeps the first bound URL as the root. Pedidos counts recorded paths by suffix, and Postar sends
 * form posts as a second client would. ForaDoAr gives addresses on a port that was free a moment
 * ago, and Dispose stops the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace VelriTor.Tests
{
    // The web service stand-in on a free 127.0.0.1 port, counting the requests to each page.
    public sealed class Servico : IDisposable
    {
        readonly WebApplication app;
        public string Raiz { get; }
        /// <summary>
        /// Matching is by suffix, so a page name that ends another page's path counts both.
        /// </summary>
        public int Pedidos(string pagina) => pedidos.Count(p => p.EndsWith(pagina));
        readonly System.Collections.Concurrent.ConcurrentBag<string> pedidos = new System.Collections.Concurrent.ConcurrentBag<string>();

        public Servico()
        {
            app = Servidor.Program.Criar(new[] { "0" });
            // Registered after Criar but before StartAsync, so the recording sees every request
            // the app handles.
            app.Use((HttpContext contexto, RequestDelegate proximo) =>
            {
                // Path.Value is recorded without the query string, so Pedidos can only match on
                // the path.
                pedidos.Add(contexto.Request.Path.Value);
                return proximo(contexto);
            });
            app.StartAsync().Wait();
            Raiz = app.Urls.First();
        }

        /// <summary>
        /// Postar uses the first entry, the mobile service base, and the second is the bare root.
        /// </summary>
        public string[] Enderecos => new[] { Raiz + "/homesite/webservice/mobile/", Raiz };

        // Addresses where nothing answers: the web service is down.
        public static string[] ForaDoAr()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            // The port is read before Stop; once stopped, nothing listens on it.
            var raiz = "http://127.0.0.1:" + ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return new[] { raiz + "/homesite/webservice/mobile/", raiz };
        }

        // What another client does meanwhile, from another phone: a POST to one of the service's pages.
        public string Postar(string pagina, params string[] campos)
        {
            using var cliente = new HttpClient();
            var formulario = new List<KeyValuePair<string, string>>();
            // Fields come as name, value pairs; an odd count makes campos[i + 1] throw
            // IndexOutOfRangeException.
            for (int i = 0; i < campos.Length; i += 2)
                formulario.Add(new KeyValuePair<string, string>(campos[i], campos[i + 1]));
            // Blocks on .Result, so the call returns only after the service has answered.
            var resposta = cliente.PostAsync(Enderecos[0] + "shared/" + pagina, new FormUrlEncodedContent(formulario)).Result;
            return resposta.Content.ReadAsStringAsync().Result;
        }

        public void Dispose() => app.StopAsync().Wait();
    }
}
