# insight_options.tcl -- part of the stand-in for the product's native engine
# (insight.dll, model preparation): the processing options of PrinterOptions.
# Sourced by insight.tcl, after common.tcl and insight_stl.tcl.
#
# The option variables (modelerType, sliceHeight, partInteriorStyle, supportType, stlUnits,
# defaultStlUnits, stlScale) and vardata/varDisplayValue/getPossibleValuesList live in common.tcl,
# confirmModelerSetup and updateSupportTypes in insight.tcl. Here:
# - the support styles each printer class offers (updateSupportTypes narrows ::modes(supportType));
# - the part's material share per interior style and the support's per support style, which
#   processSTL writes into the CMB's part and support volumes;
# - a change of ::stlScale or ::stlUnits resizes the open STL and reports its new size.

set ::raldezaSupportTypeNames $::modes(supportType)

# class {support styles}: the first class of this list that a printer type has decides
set ::raldezaSupportTypesByClass {
    UPrint {basic smart}
    S      {basic}
    QM     {basic sparse}
    T      {basic sparse surround}
    P      {basic smart surround sparse}
}

# share of the part's volume filled with model material
array set ::raldezaInteriorFill {solid 1.0 sparseHigh 0.6 sparseLow 0.35}
# support material per cubic inch of the space under the part's footprint, one raft of 4 layers
array set ::raldezaSupportFill {basic 1.0 smart 0.6 surround 1.3 sparse 0.45}

# the support styles the current printer type offers
proc raldezaSupportTypes {} {
    foreach {class styles} $::raldezaSupportTypesByClass {
        if {[raldezaModelerClass $::modelerType $class]} {
            return $styles
        }
    }
    return [dict keys $::raldezaSupportTypeNames]
}

# part volume (in^3) with the interior style's fill, support volume under a footprint w x d (in)
proc raldezaPartVolume {solidVolume} {
    return [expr {$solidVolume * $::raldezaInteriorFill($::partInteriorStyle)}]
}

proc raldezaSupportVolume {w d sliceHeight} {
    return [expr {$w * $d * 4 * $sliceHeight * $::raldezaSupportFill($::supportType)}]
}

# the open STL follows its units and scale
proc raldezaStlResize {args} {
    if {!$::stlIsOpen} {
        return
    }
    set ::stlSize [stlSizeInches [stlInchFactor]]
    set ::stlReport(stlSize) $::stlSize
    if {[llength [info commands raldezaStlSize]]} {
        raldezaStlSize {*}[varDisplayValue stlSize]
    }
}
trace add variable ::stlScale write raldezaStlResize
trace add variable ::stlUnits write raldezaStlResize

updateSupportTypes
