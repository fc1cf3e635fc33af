/// <summary>
/// Keeps the VisitorGroupVo passed to Init; its pool hooks Impl and Recover do nothing.
/// </summary>
public class VisitorGroupHandler: IPoolInstance {
	private VisitorGroupVo m_Vo;

	public void Init(VisitorGroupVo vo) {
		m_Vo = vo;
	}

	public void Impl() {
		
	}

	public void Recover() {
		
	}
}
