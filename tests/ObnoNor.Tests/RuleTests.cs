/*
 * Checks the version comparer and the CRC-32 helper without opening any window.
 */
using System.IO;
using ObnoNor;
using Xunit;

public class RuleTests
{
	[Fact]
	public void Versions_compare_part_by_part()
	{
		VersionComparer comparer = new VersionComparer();
		Assert.True(comparer.Compare("1.2.10", "1.3.0") < 0);
		// 70000 ranks above 9, so parts compare as numbers, not as text.
		Assert.True(comparer.Compare("2.0.0-70000", "2.0.0-9") > 0);
		Assert.Equal(0, comparer.Compare("1.2\0", "1.2.0"));
	}

	[Fact]
	public void A_checksum_of_what_a_writer_holds_leaves_the_writer_where_it_was()
	{
		using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
		{
			writer.Write(new byte[] { 1, 2, 3, 4 });
			Assert.Equal(ClassCommon.calculate_ether_crc32(0, new byte[] { 1, 2 }, 2), ClassCommon.calculate_ether_crc32(0, writer, 2));
			writer.Write((byte)5);
			// Byte 5 lands after byte 4, so the checksum left the stream at its end.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, ((MemoryStream)writer.BaseStream).ToArray());
		}
	}
}
