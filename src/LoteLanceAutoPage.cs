/*
 * A page where the logged-in client views, sets or removes an automatic bid ceiling for one lot.
 * The constructor builds the layout and then starts RetornarLanceAuto without awaiting it; that
 * call fills the entry and enables Remove if the server already holds a value. The save and remove
 * buttons each ask for confirmation before calling GravarLanceAuto or RemoverLanceAuto. All three
 * requests identify the bid by LeilaoId, LoteNumero and App.clienteLogado.ClienteId, and write
 * their results back into the shared txMaiorValor and btnRemover fields.
 */
using System;
using System.Collections.Generic;

using System.Net.Http;
using VelriTor.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace VelriTor
{
    public class LoteLanceAutoPage : ContentPage
    {
        /// <summary>
        /// Supplies the auction and lot identifiers sent in every request.
        /// </summary>
        Lote loteSelecionado;
        Entry txMaiorValor;
		Button btnRemover;
		/// <summary>
		/// Kept so a successful save can refresh that page's bid list.
		/// </summary>
		LoteDetailPage parent;

		public LoteLanceAutoPage(Lote lote, LoteDetailPage formOrigem)
        {
            
			Title = "Lance automático";

            loteSelecionado = lote;
			parent = formOrigem;

			StackLayout stackLayoutGeralConteudo = new StackLayout();

			StackLayout stackLayoutConteudo = new StackLayout
			{
				Padding = new Thickness(20, 20, 20, 20)
			};

			var imgBack = new Image
			{
				Aspect = Aspect.Fill,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				Source = "bgAppPages.jpg"
			};

			stackLayoutGeralConteudo.Children.Add(imgBack);

			Label lblInfoLeilao = new Label { Text = "Lance automático", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
			
			Label lblInfoLance = new Label { Text = "O Sistema lançará automaticamente toda vez que sua oferta for superada, tendo como base o incremento mínimo atual, até alcançar o valor limite pré-definido do lance." };
			Label lblInfoLance2 = new Label { Text = "IMPORTANTE: Em caso de empate técnico, a preferência se dará pela sequência da evolução dos lances." };
			
			// The typed text is never parsed; the raw string is shown in the confirmation and sent
			// as ValorLance exactly as entered, e.g. "1500,00".
			txMaiorValor = new Entry { Placeholder = "Valor máximo (0,00)", PlaceholderColor = Color.Gray };

			// Not awaited: the constructor keeps building the page while the request runs, and the
			// entry and Remove button are updated when the response arrives.
			RetornarLanceAuto();

			Button btnGravarLance = new Button { Text = "Gravar Lance", BackgroundColor = App.corFundoBotaoPadrao, TextColor = App.corTextoBotaoPadrao };
			btnGravarLance.Clicked += async (sender, e) =>
				{
					String valorLance = txMaiorValor.Text;
					// An empty entry makes the click do nothing, with no message.
					if (!string.IsNullOrEmpty(valorLance))
					{
						var answer = await DisplayAlert("Atenção", "Deseja realmente gravar este lance automático no valor de R$ " + valorLance + " ?", "Sim", "Não");
						if (answer)
						{						
							GravarLanceAuto(valorLance);
						}
					}
				};

			// Starts disabled; RetornarLanceAuto enables it when a stored value is found, and a
			// successful removal disables it again.
			btnRemover = new Button { Text = "Remover", BackgroundColor = App.corFundoBotaoPadrao, TextColor = App.corTextoBotaoPadrao, IsEnabled=false };
			btnRemover.Clicked += async (sender, e) =>
				{
					var answer = await DisplayAlert("Atenção", "Deseja realmente remover este lance automático?", "Sim", "Não");
					if (answer)
					{
						RemoverLanceAuto();
					}
				};

			Button btnCancelRetornar = new Button { Text = "Voltar", BackgroundColor = App.corFundoBotaoPadrao, TextColor = App.corTextoBotaoPadrao };
			btnCancelRetornar.Clicked += (sender, e) =>
				{
                    // Assumes the page was pushed modally; the pop is not awaited.
                    Navigation.PopModalAsync();
				};

			// adiciono os campos dentro do stacklayout
			stackLayoutConteudo.Children.Add(lblInfoLeilao);
			stackLayoutConteudo.Children.Add(lblInfoLance);
			stackLayoutConteudo.Children.Add(lblInfoLance2);
			stackLayoutConteudo.Children.Add(txMaiorValor);
			stackLayoutConteudo.Children.Add(btnGravarLance);
			stackLayoutConteudo.Children.Add(btnRemover);
			stackLayoutConteudo.Children.Add(btnCancelRetornar);

			stackLayoutGeralConteudo.Children.Add(stackLayoutConteudo);

			var conteudoScrollViewBase = new ScrollView
			{
				Content = stackLayoutGeralConteudo
			};

			Content = conteudoScrollViewBase;
		}

		async void RetornarLanceAuto()
		{
			// conecta no HTTP via post 
			try
			{
				// A new client is created for each request and disposed when the using block ends.
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(App.webservice);
					var content = new FormUrlEncodedContent(new[]
					{
						new KeyValuePair<string, string>("LeilaoId", loteSelecionado.LeilaoId.ToString()),
						new KeyValuePair<string, string>("Lote", loteSelecionado.LoteNumero.ToString()),
						new KeyValuePair<string, string>("ClienteId", App.clienteLogado.ClienteId.ToString())
					});
					var response = await client.PostAsync("shared/clienteLanceAutoGet.asp", content);
					if (response.IsSuccessStatusCode)
					{
						var contentJson = await response.Content.ReadAsStringAsync();
						// Any non-empty body is taken as the stored ceiling and copied raw into
						// the entry; an empty body leaves the entry blank and Remove disabled. A
						// non-success status shows nothing.
						if (contentJson != null && contentJson != "")
						{							
							txMaiorValor.Text = contentJson;
							btnRemover.IsEnabled = true;
						}
					}
				}
			}
			catch
			{
				// Any exception in the block, such as a network failure, ends up here with one
				// generic message.
				await DisplayAlert("Atenção", "Ocorreu um erro ao tentar verificar seu lance.", "OK");
			}
		}

		async void GravarLanceAuto(String valorLance)
		{
			// conecta no HTTP via post 
			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(App.webservice);
					var content = new FormUrlEncodedContent(new[]
					{
						new KeyValuePair<string, string>("LeilaoId", loteSelecionado.LeilaoId.ToString()),
						new KeyValuePair<string, string>("Lote", loteSelecionado.LoteNumero.ToString()),
						new KeyValuePair<string, string>("ClienteId", App.clienteLogado.ClienteId.ToString()),
						new KeyValuePair<string, string>("ClienteApelido", App.clienteLogado.Apelido),
						new KeyValuePair<string, string>("ValorLance", valorLance)
					});
					var response = await client.PostAsync("shared/clienteLanceAuto.asp", content);
					if (response.IsSuccessStatusCode)
					{
						var contentJson = await response.Content.ReadAsStringAsync();
						// A body that yields null, such as an empty one, goes to the "Lance não
						// efetuado" branch. Malformed JSON throws instead and reaches the catch.
						var contentJsonConvertido = JsonConvert.DeserializeObject<Lance>(contentJson);
						// verifica se retornou um objeto
						if (contentJsonConvertido != null)
						{
							// verifica se o cliente é habilitado
							if (!contentJsonConvertido.ClienteHabilitado)
							{
								// The enablement check comes first, so a client who is not enabled
								// sees the server's status text and then the enablement page for
								// this auction, even if other flags would also fail.
								await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");
								// abri a tela para habilitar o cliente
								await Navigation.PushModalAsync(new LeiloesHabilitaPage(loteSelecionado.LeilaoId), true);
							}
							else if (!contentJsonConvertido.ClienteLancaSucata)
							{
								// Only the server's status text is shown here; the parent list is
								// not refreshed.
								await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");
							}
							else
							{
								// atualiza a lista de lances
								parent.ListarLances();
								// The parent list is refreshed before the status is shown; the
								// Remove button is not enabled on this path.
								await DisplayAlert("Atenção", contentJsonConvertido.ClienteLanceStatus, "OK");
							}
						}
						else
						{
								await DisplayAlert("Atenção", "Lance não efetuado!", "OK");
						}
					}
				}
			}
			catch
			{
				// Network errors and JSON parse errors both produce this message.
				await DisplayAlert("Atenção", "Ocorreu um erro ao tentar gravar um lance.", "OK");
			}
		}

		async void RemoverLanceAuto()
		{
			// conecta no HTTP via post 
			try
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(App.webservice);
					var content = new FormUrlEncodedContent(new[]
					{
						new KeyValuePair<string, string>("LeilaoId", loteSelecionado.LeilaoId.ToString()),
						new KeyValuePair<string, string>("Lote", loteSelecionado.LoteNumero.ToString()),
						new KeyValuePair<string, string>("ClienteId", App.clienteLogado.ClienteId.ToString()),
						new KeyValuePair<string, string>("ClienteApelido", App.clienteLogado.Apelido)
					});
					var response = await client.PostAsync("shared/clienteLanceAutoDelete.asp", content);
					if (response.IsSuccessStatusCode)
					{
						var contentJson = await response.Content.ReadAsStringAsync();
						// Only the exact body "1" counts as success. Any other body, or a
						// non-success status, leaves the entry and button unchanged and shows no
						// message.
						if (contentJson != null && contentJson == "1")
						{
							txMaiorValor.Text = "";
							btnRemover.IsEnabled = false;
							await DisplayAlert("Atenção", "Lance automático removido com sucesso.", "OK");
						}
					}
				}
			}
			catch
			{
				await DisplayAlert("Atenção", "Ocorreu um erro ao tentar remover seu lance.", "OK");
			}
		}

	}
}
