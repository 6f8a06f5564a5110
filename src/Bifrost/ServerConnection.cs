namespace Bifrost
{
    public static class ServerConnection
    {
        // Ids of the official catalogs that CustomData.PrepareStandard puts into a new "Standard" book.
        public enum StandardViewPictograms
        {
            Computer = 1200,
            Phone = 1210,
            AAC = 1220,
            ToAdminOptions = 1230
        }
    }
}
