<?xml version="1.0" encoding="utf-8"?>
<!-- Palette (UI/Palettes/<name>.xml) to style rules: one rule per palette class. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" encoding="utf-8" />
	<xsl:template match="/Palette">
		<xsl:for-each select="class">
			<xsl:text>.</xsl:text>
			<xsl:value-of select="@id" />
			<xsl:text> {</xsl:text>
			<xsl:for-each select="item[normalize-space(.) != '']">
				<xsl:text> </xsl:text>
				<xsl:value-of select="@id" />
				<xsl:text>: </xsl:text>
				<xsl:value-of select="normalize-space(.)" />
				<xsl:text>;</xsl:text>
			</xsl:for-each>
			<xsl:text> }&#10;</xsl:text>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
