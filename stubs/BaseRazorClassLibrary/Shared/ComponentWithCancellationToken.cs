// Stand-in for the portal's shared library.
using Microsoft.AspNetCore.Components;

namespace BaseRazorClassLibrary.Shared;

/// <summary>
/// Gives a component a token that is cancelled when the component is disposed.
/// </summary>
public class ComponentWithCancellationToken : ComponentBase, IDisposable
{
    private readonly CancellationTokenSource cancellationTokenSource = new();

    protected CancellationToken ComponentCancellationToken => cancellationTokenSource.Token;

    public virtual void Dispose() => cancellationTokenSource.Cancel();
}
