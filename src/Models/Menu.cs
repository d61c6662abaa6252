/*
 * Menu entry: an option number, a label and the Page type to open.
 */
using System;

namespace VelriTor.Models
{
    public class Menu
    {
        public int Opcao { get; set; }
        public string Descricao { get; set; }
        public Type TargetType { get; set; }
    }
}
