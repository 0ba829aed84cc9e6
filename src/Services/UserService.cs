namespace GalviRex.Services
{
    /// <summary>
    /// Holds the tenant and the token of the signed-in user.
    /// </summary>
    public static class UserService
    {
        private static int _currentTenantId;
        private static string _currentToken;

        public static int GetCurrentTenantId() => _currentTenantId;

        public static void SetCurrentTenantId(int tenantId) => _currentTenantId = tenantId;

        public static string GetCurrentToken() => _currentToken;

        public static void SetCurrentToken(string token) => _currentToken = token;
    }
}
