using System.Resources;

/// <summary>
/// The second resource set of this assembly (Properties/MXResource.resx), whose messages the data-layer
/// access classes look up by name.
/// </summary>
internal static class MXResource
{
    public static readonly ResourceManager ResMngr = new ResourceManager("Valraria.Model.Properties.MXResource", typeof(MXResource).Assembly);
}
