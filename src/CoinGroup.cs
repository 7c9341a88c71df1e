/// <summary>
/// Numbers fifteen coin groups, with values running from 0 for CoinGroup_01 to 14.
/// </summary>
public enum CoinGroup
{
	CoinGroup_01,
	CoinGroup_02,
	CoinGroup_03,
	CoinGroup_04,
	CoinGroup_05,
	CoinGroup_06,
	CoinGroup_07,
	CoinGroup_08,
	CoinGroup_09,
	CoinGroup_10,
	CoinGroup_11,
	CoinGroup_12,
	CoinGroup_13,
	CoinGroup_14,
	CoinGroup_15
}
