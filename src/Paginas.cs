/*
 * Enumerates two page identifiers, AguardaPedidoPage and MasterPage.
 */
using Xamarin.Forms;
using LanbeVik.Control;
using LanbeVik.View;

public enum Paginas {AguardaPedidoPage, MasterPage}
