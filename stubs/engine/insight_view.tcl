# insight_view.tcl -- part of the stand-in for the product's native engine
# (insight.dll, model view). Sourced by insight.tcl, after common.tcl.
#
# The view commands (view, viewCustomFit, viewEnvelopeFit, viewsphere, loadColorData) are the
# renderer's and draw nothing (insight.tcl). The model view's keys send "view rotate x $rotfactor"
# and "view zoom +$zoomfactor": the steps they name live here.
# The measure box: ::measureWidth, ::measureHeight and ::measureDiagonal (inches) are the open
# model's X, Y and XY diagonal, since no box is ever drawn on the stand-in's view.

set ::rotfactor 15
set ::zoomfactor 1.25

proc raldezaMeasureModel {args} {
    lassign $::stlSize x y
    set ::measureWidth $x
    set ::measureHeight $y
    set ::measureDiagonal [expr {hypot($x, $y)}]
}
raldezaMeasureModel
trace add variable ::stlSize write raldezaMeasureModel
