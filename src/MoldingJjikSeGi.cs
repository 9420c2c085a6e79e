// The molding tool's stamp count: how many moulds have taken their quarter of the batter jug.
public class MoldingJjikSeGi
{
	public int moldingCnt;
}
