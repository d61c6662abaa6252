/*
 * Runs the phone app on its own thread and acts as the console input it reads from, so tests can
 * type lines and read back each screen. Each ReadLine releases a semaphore and then blocks until a
 * line is queued. Enviar queues a line, waits until the app asks for the next one or its thread
 * ends, and returns the console output written since the last read. All console output goes to one
 * static buffer, which is why test parallelization is turned off. Numero finds the newest printed
 * "[n] ..." line containing a label and returns n.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelriTor.Tests
{
    // Runs the app through the phone stand-in's own start and loop, typing lines as its user would.
    public sealed class Telefone : TextReader
    {
        static readonly StringWriter saida = new StringWriter();
        /// <summary>
        /// Saida locks this same wrapper, so reading the buffer and moving inicio cannot interleave
        /// with a write.
        /// </summary>
        static readonly TextWriter escritor = TextWriter.Synchronized(saida);

        static Telefone()
        {
            Console.SetOut(escritor);
        }

        readonly BlockingCollection<string[]> linhas = new BlockingCollection<string[]>();
        /// <summary>
        /// Released once per ReadLine; Esperar takes one release each time the app asks for input.
        /// </summary>
        readonly SemaphoreSlim pediu = new SemaphoreSlim(0);
        readonly Thread aparelho;
        /// <summary>
        /// Offset in the shared buffer where this phone's unread output begins; it starts at 0 for
        /// each new phone.
        /// </summary>
        int inicio;
        string historico = "";

        public string Tela { get; private set; }

        public Telefone(params string[] args)
        {
            // Resets the static logged-in client, so no earlier run's login carries into this one.
            App.clienteLogado = new Models.Cliente();
            aparelho = new Thread(() => Dispositivo.Program.Iniciar(args, this));
            aparelho.Start();
            // Waits for the first request for input, so Tela holds the opening screen.
            Tela = Esperar();
        }

        public bool Encerrado => !aparelho.IsAlive;

        public override string ReadLine()
        {
            pediu.Release();
            // A null entry, queued by Dispose, makes this return null, the TextReader end-of-input
            // value.
            return linhas.Take()[0];
        }

        public string Enviar(string linha)
        {
            linhas.Add(new[] { linha });
            return Tela = Esperar();
        }

        public string Tocar(string texto) => Enviar(Numero(texto));

        public string Digitar(string campo, string texto) => Enviar(Numero("campo (" + campo + ")") + " " + texto);

        public void Entrar(string apelido, string senha)
        {
            Enviar("menu");
            Tocar("Login");
            Digitar("Apelido", apelido);
            Digitar("Senha", senha);
            Tocar("(Entrar)");
            Enviar("");
            Enviar("menu");
        }

        string Numero(string texto)
        {
            // Regex.Escape keeps the label's parentheses literal, and Last picks the most recent
            // screen. For example, "[3]  (Entrar)" with the text "(Entrar)" gives "3". No match
            // throws InvalidOperationException.
            var linha = historico.Split('\n').Last(l => Regex.IsMatch(l, @"^\[\d+\]\s+.*" + Regex.Escape(texto)));
            return Regex.Match(linha, @"\d+").Value;
        }

        string Esperar()
        {
            var limite = DateTime.UtcNow.AddSeconds(30);
            // Polls every 20 ms and stops when the app asks for input or its thread ends; the
            // assert fails the test after 30 seconds.
            while (!pediu.Wait(20) && aparelho.IsAlive)
                Assert.True(DateTime.UtcNow < limite, "o aparelho não ficou ocioso");
            return Saida();
        }

        public string Saida()
        {
            lock (escritor)
            {
                var texto = saida.ToString().Substring(inicio);
                inicio += texto.Length;
                historico += texto;
                return texto;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The end-of-input line is queued only for a thread still running, and Join then waits
            // for it to finish.
            if (aparelho.IsAlive)
                linhas.Add(new string[] { null });
            aparelho.Join();
        }
    }
}
