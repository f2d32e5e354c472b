<?xml version="1.0" encoding="utf-8"?>
<!-- Renders the details of a check result (SystemCheck with NamedValue, Text and Item children) as an XHTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:param name="includeTitle" select="'true'" />
  <xsl:template match="/SystemCheck">
    <html>
      <head>
        <style>body { font-family: '{FontFamilyName}'; font-size: {FontSizeInPoints}pt; background-color: #{WindowBackgroundColor}; } td { font-size: {FontSizeInPoints}pt; vertical-align: top; padding-right: 8px; }</style>
      </head>
      <body>
        <xsl:if test="$includeTitle = 'true'">
          <h3><xsl:value-of select="@Title" /></h3>
        </xsl:if>
        <table>
          <xsl:apply-templates />
        </table>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="NamedValue">
    <tr><td><b><xsl:value-of select="@Name" /></b></td><td><xsl:value-of select="@Value" /></td></tr>
  </xsl:template>
  <xsl:template match="Text|Item">
    <tr><td colspan="2"><pre><xsl:value-of select="." /></pre></td></tr>
  </xsl:template>
</xsl:stylesheet>
