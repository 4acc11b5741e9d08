using AutoMapper;
using Cenovka.Model;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using ZenbeFen.Services;

namespace Cenovka.Views.Collectables;

/// <summary>
/// Reads the catalogue items of the batches on the device from the local database.
/// </summary>
public class Client
{
    public static Client GetInstance { get; } = new Client();

    /// <summary>
    /// Null when no catalogue item has the given server id.
    /// </summary>
    public async Task<SearchableCatalogItemViewModel?> GetSearchableCatalogItem(string serverId)
    {
        var connection = XAppsServiceLocator.Resolve<ICenovkaBatchesSqlLiteConnectionProvider>().GetSqlLiteConnectionToDb3();
        var entity = await connection.Table<SearchableCatalogItemEntity>().FirstOrDefaultAsync(a => a.ServerId == serverId);
        return entity == null ? null : XAppsServiceLocator.Resolve<IMapper>().Map<SearchableCatalogItemViewModel>(entity);
    }
}
