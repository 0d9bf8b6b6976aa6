using Rendatro.Streaming;

namespace Rendatro.Pue7
{
  /// <summary>
  /// informuje, że waga nie odpowiada podczas operacji na tabeli
  /// </summary>
  /// <param name="waga">waga, która nie odpowiada</param>
  /// <param name="onTable">tabela, na której wykonywana była operacja</param>
  public delegate void WagaNieOdpowiadaDelegate(Scale waga, Rendatro.Devices.PUE7.Database.TablesForRead onTable);
}
