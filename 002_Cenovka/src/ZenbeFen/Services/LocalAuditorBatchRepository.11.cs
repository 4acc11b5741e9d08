using System;

namespace ZenbeFen.Services;

public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
{
}
