// Stand-in for the POS host's assembly: the contract under which the host loads its plug-ins.
namespace Common
{
    public interface IPlugin
    {
    }
}
