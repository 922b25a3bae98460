// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.ViewModels;

namespace BaseRazorClassLibrary.Exceptions;

public class ApiErrorException(ErrorResponseViewModel errorResponse) : Exception(errorResponse.Description)
{
    public ErrorResponseViewModel ErrorResponse { get; } = errorResponse;
}
