/*
 * Stand-in for the phone: the part of the Android head that its MainActivity does. It sets up the
 * platform, registers the app's IAndroidMethods, points the app at the web service given as settings
 * (arguments or environment) and runs the app on the device loop of Dispositivo.
 *   dotnet run --project stubs/Dispositivo [webservice] [uriPregao]
 * Defaults: VELRITOR_WEBSERVICE or http://127.0.0.1:5080/homesite/webservice/mobile/,
 *           VELRITOR_PREGAO or http://127.0.0.1:5080
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace VelriTor.Dispositivo
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Iniciar(args, Console.In);
        }

        public static void Iniciar(string[] args, TextReader entrada)
        {
            var dispositivo = new Dispositivo();
            Device.PlatformServices = dispositivo;
            DependencyService.RegisterSingleton<Xamarin.Forms.Internals.ISystemResourcesProvider>(dispositivo);
            DependencyService.RegisterSingleton<IAndroidMethods>(dispositivo);

            App.webservice = Configuracao(args, 0, "VELRITOR_WEBSERVICE", "http://127.0.0.1:5080/homesite/webservice/mobile/");
            App.uriPregao = Configuracao(args, 1, "VELRITOR_PREGAO", "http://127.0.0.1:5080");

            dispositivo.Rodar(() => new App(), entrada);
        }

        static string Configuracao(string[] args, int posicao, string variavel, string padrao)
        {
            if (args.Length > posicao)
                return args[posicao];
            return Environment.GetEnvironmentVariable(variavel) ?? padrao;
        }
    }
}
