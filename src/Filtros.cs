/*
 * Four filter categories, numbered 0 through 3 in declaration order.
 */
namespace VelriTor
{
    enum Filtros
    {
        Veiculos,
        Imoveis,
        Materiais,
        Encerrados
    }
}
