/*
 * An IocInterface that also carries a PXI interface number, set by the constructor and changeable
 * later.
 */
namespace Agilent.TMFramework.Connectivity
{
	public class IocInterfacePxi : IocInterface
	{
		int m_pxiInterfaceNumber;

		public IocInterfacePxi(int pxiInterfaceNumber)
		{
			m_pxiInterfaceNumber = pxiInterfaceNumber;
		}

		public int PxiInterfaceNumber
		{
			get{return m_pxiInterfaceNumber;}
			set{m_pxiInterfaceNumber = value;}
		}
	}
}
