<?xml version="1.0" encoding="utf-8"?>
<!-- Отчет формы 0409401 (XML) в отчет SOLSAVAN KDD: заголовок, REKW, строки данных F401, FTX, OED, SOD -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:variable name="code" select="'KDD'"/>
  <xsl:variable name="form" select="'F401'"/>
  <xsl:variable name="nl" select="'&#13;&#10;'"/>
  <xsl:template match="/*">
    <xsl:variable name="s" select="*[local-name()='Составитель']"/>
    <xsl:variable name="pc" select="*[local-name()='ИнфПК']"/>
    <xsl:variable name="t" select="@ДатаВремяФормирования"/>
    <xsl:value-of select="concat('BEGIN_REPORT ', $code, ' ')"/>
    <xsl:call-template name="date"><xsl:with-param name="d" select="@ОтчДата"/></xsl:call-template>
    <xsl:text> </xsl:text>
    <xsl:call-template name="date"><xsl:with-param name="d" select="substring($t, 1, 10)"/></xsl:call-template>
    <xsl:value-of select="concat(' ', substring($t, 12, 5), ' ')"/>
    <xsl:choose>
      <xsl:when test="$pc/@ИмяПК = 'SOLSAVAN'"><xsl:call-template name="date"><xsl:with-param name="d" select="$pc/@ДатаВерсииМета"/></xsl:call-template></xsl:when>
      <xsl:otherwise>31.12.2099</xsl:otherwise>
    </xsl:choose>
    <xsl:value-of select="concat(' ', substring-before(concat($s/@КодОрг, '/'), '/'), '/')"/>
    <xsl:value-of select="substring(concat(substring-after($s/@КодОрг, '/'), '0000'), 1, 4)"/>
    <xsl:value-of select="concat(' ', $s/@СокрНаимен, $nl, 'BEGIN_FORM REKW FULL', $nl)"/>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_REGN'"/><xsl:with-param name="v" select="substring-before(concat($s/@КодОрг, '/'), '/')"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_MNSNUM'"/><xsl:with-param name="v" select="$s/@ОГРН"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_BIK'"/><xsl:with-param name="v" select="$s/@БИК"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_SNAME'"/><xsl:with-param name="v" select="$s/@СокрНаимен"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_ADRJ'"/><xsl:with-param name="v" select="$s/@Адрес"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_OKPO'"/><xsl:with-param name="v" select="$s/@ОКПО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_SOATO'"/><xsl:with-param name="v" select="$s/@ОКАТО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_RUKDLG'"/><xsl:with-param name="v" select="$s/*[local-name()='Руководитель']/@Должность"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_RUK_FIO'"/><xsl:with-param name="v" select="$s/*[local-name()='Руководитель']/@ФИО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_BUHDLG'"/><xsl:with-param name="v" select="$s/*[local-name()='ГлавБух']/@Должность"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BNK_BUH_FIO'"/><xsl:with-param name="v" select="$s/*[local-name()='ГлавБух']/@ФИО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'REP_OI_DOLG'"/><xsl:with-param name="v" select="$s/*[local-name()='Исполнитель']/@Должность"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'REP_OI_FIO'"/><xsl:with-param name="v" select="$s/*[local-name()='Исполнитель']/@ФИО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'REP_OI_PHONE'"/><xsl:with-param name="v" select="$s/*[local-name()='Исполнитель']/@Телефон"/></xsl:call-template>
    <xsl:value-of select="concat('END_FORM REKW 0', $nl, 'BEGIN_FORM ', $form, ' FULL', $nl)"/>
    <xsl:for-each select="*[not(local-name()='Составитель' or local-name()='ИнфПК' or local-name()='Пояснение' or local-name()='ПротоколКонтроля')]/descendant-or-self::*[@*]">
      <xsl:for-each select="@*">
        <xsl:if test="position() > 1">,</xsl:if>
        <xsl:text>"</xsl:text>
        <xsl:call-template name="esc"><xsl:with-param name="v" select="."/></xsl:call-template>
        <xsl:text>"</xsl:text>
      </xsl:for-each>
      <xsl:value-of select="$nl"/>
    </xsl:for-each>
    <xsl:value-of select="concat('END_FORM ', $form, ' 0', $nl)"/>
    <xsl:if test="*[local-name()='Пояснение']">
      <xsl:value-of select="concat('BEGIN_FORM FTX', $nl, '&quot;')"/>
      <xsl:call-template name="esc"><xsl:with-param name="v" select="*[local-name()='Пояснение']"/></xsl:call-template>
      <xsl:value-of select="concat('&quot;', $nl, 'END_FORM FTX 0', $nl)"/>
    </xsl:if>
    <xsl:value-of select="concat('BEGIN_FORM OED_', substring($code, 2, 2), ' FULL', $nl)"/>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'OKUD'"/><xsl:with-param name="v" select="@КодФормы"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'OKATO'"/><xsl:with-param name="v" select="$s/@ОКАТО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'OKPO'"/><xsl:with-param name="v" select="$s/@ОКПО"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'RNKO'"/><xsl:with-param name="v" select="$s/@КодОрг"/></xsl:call-template>
    <xsl:call-template name="kv"><xsl:with-param name="k" select="'BIKKO'"/><xsl:with-param name="v" select="$s/@БИК"/></xsl:call-template>
    <xsl:value-of select="concat('END_FORM OED_', substring($code, 2, 2), ' 0', $nl, 'BEGIN_FORM SOD_', substring($code, 2, 2), ' FULL', $nl)"/>
    <xsl:value-of select="concat('&quot;', @КодФормы, '&quot;,&quot;', @КодФормы, '&quot;,&quot;', namespace-uri(), '&quot;,&quot;', @ВидОЭС, '&quot;,&quot;', @ВидОтчета, '&quot;,&quot;', @Периодичность, '&quot;,&quot;', $pc/@ИмяПК, '&quot;,&quot;', $pc/@НомерВерсииМета, '&quot;,&quot;')"/>
    <xsl:call-template name="date"><xsl:with-param name="d" select="$pc/@ДатаВерсииМета"/></xsl:call-template>
    <xsl:value-of select="concat('&quot;,&quot;', $pc/@НомерВерсииПК, '&quot;,&quot;')"/>
    <xsl:call-template name="date"><xsl:with-param name="d" select="$pc/@ДатаВерсииПК"/></xsl:call-template>
    <xsl:value-of select="concat('&quot;,&quot;&quot;,&quot;', @УникИдОЭС, '&quot;,&quot;N&quot;,&quot;&quot;', $nl, 'END_FORM SOD_', substring($code, 2, 2), ' 0', $nl, 'END_REPORT 0', $nl)"/>
  </xsl:template>
  <!-- Строка "ключ","значение" -->
  <xsl:template name="kv">
    <xsl:param name="k"/>
    <xsl:param name="v"/>
    <xsl:value-of select="concat('&quot;', $k, '&quot;,&quot;')"/>
    <xsl:call-template name="esc"><xsl:with-param name="v" select="$v"/></xsl:call-template>
    <xsl:value-of select="concat('&quot;', $nl)"/>
  </xsl:template>
  <!-- Значение поля: дата гггг-мм-дд в дд.мм.гггг, ~ в ~~, " в ~^ -->
  <xsl:template name="esc">
    <xsl:param name="v"/>
    <xsl:choose>
      <xsl:when test="string-length($v) = 10 and substring($v, 5, 1) = '-' and substring($v, 8, 1) = '-'"><xsl:call-template name="date"><xsl:with-param name="d" select="$v"/></xsl:call-template></xsl:when>
      <xsl:when test="contains($v, '~') or contains($v, '&quot;')">
        <xsl:variable name="c" select="substring(translate($v, translate($v, '~&quot;', ''), ''), 1, 1)"/>
        <xsl:value-of select="substring-before($v, $c)"/>
        <xsl:choose><xsl:when test="$c = '~'">~~</xsl:when><xsl:otherwise>~^</xsl:otherwise></xsl:choose>
        <xsl:call-template name="esc"><xsl:with-param name="v" select="substring-after($v, $c)"/></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$v"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
  <!-- Дата гггг-мм-дд в дд.мм.гггг -->
  <xsl:template name="date">
    <xsl:param name="d"/>
    <xsl:value-of select="concat(substring($d, 9, 2), '.', substring($d, 6, 2), '.', substring($d, 1, 4))"/>
  </xsl:template>
</xsl:stylesheet>
