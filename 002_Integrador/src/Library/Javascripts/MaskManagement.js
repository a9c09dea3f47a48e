// Scripts de máscara incluídos pelas páginas mestras; os controles atuais não chamam nenhuma
// função daqui.
